using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Watches the throws of an attempt: for each trick it keeps the longest run of consecutive throws that fits the
/// trick's pattern and shows on the spot what it sees.
/// </summary>
public class TrickHandler : MonoBehaviour
{
	public enum TrickType
	{
		None, Cascade, CascadeSkip, Fountain, FountainSkip, FountainSynced, OneHand, Shower, HalfBox, Box, MagicBox, Snake,
		Slice, Infinity, SprungCascade, T_423, T_4413, T_44133, T_552, T_55550, T_555144,
		Clap, Pirouette, DoublePirouette, Balance, Flats
	}

	public enum ThrowType { LOW, CROSS, SAME_HAND, CLAP, SPIN, DOUBLE_SPIN, BALANCE, UNDEFINED }

	const int ANY = 0, ODD = -1, EVEN = -2;
	const float SYNC_TIME = 0.1f;

	/// <summary>
	/// The throw patterns. S = same-hand throw, X = cross, L = low pass; A = the hand of the run's first throw,
	/// B = the other. A run fits when its throws repeat the cycle from some point, with either hand as A.
	/// items: ODD, EVEN, ANY or an exact number. synced: each B throw within SYNC_TIME of the A throw before it.
	/// </summary>
	static readonly (TrickType type, string cycle, int items, bool synced)[] patterns =
	{
		(TrickType.Cascade, "AX BX", ODD, false),
		(TrickType.CascadeSkip, "AX BX", EVEN, false),
		(TrickType.Fountain, "AS BS", EVEN, false),
		(TrickType.FountainSkip, "AS BS", ODD, false),
		(TrickType.FountainSynced, "AS BS", EVEN, true),
		(TrickType.OneHand, "AS", ANY, false),
		(TrickType.Shower, "AX BL", ANY, false),
		(TrickType.HalfBox, "AS BL", ANY, false),
		(TrickType.Box, "AS BL AL BS", ANY, false),
		(TrickType.MagicBox, "AS BX AX BS", ANY, false),
		(TrickType.Snake, "AX BX AS BX AX BS", ANY, false),
		(TrickType.Slice, "AX BX AL BX AX BL", ANY, false),
		(TrickType.Infinity, "AS BS AX BS AS BX", ANY, false),
		(TrickType.SprungCascade, "AX AS BX BS", ANY, false),
		(TrickType.T_423, "AS AX BS BX", 3, false),
		(TrickType.T_4413, "AS BS AL BX", 3, false),
		(TrickType.T_44133, "AS BS AL BX AX BS AS BL AX BX", 3, false),
		(TrickType.T_552, "AX BX BX AX", 4, false),
		(TrickType.T_55550, "AX BX AX BX BX AX BX AX", 4, false),
		(TrickType.T_555144, "AX BX AX BL AS BS", 4, false),
	};

	public Spot spot;
	/// <summary>
	/// For each trick possible with the items, the longest run of throws (or count) that fits it in this attempt.
	/// </summary>
	public Dictionary<TrickType, int> consequtiveThrows = new Dictionary<TrickType, int>();

	// runs[row][a, j]: length of the run ending at the last throw, that throw at cycle position j, A = left (a 0) or right (a 1).
	int[][,] runs = newRuns();
	int flatRun;
	int minCatches = 25;
	float lastTime = float.MinValue;

	static int[][,] newRuns()
	{
		int[][,] r = new int[patterns.Length][,];
		for (int i = 0; i < r.Length; ++i)
			r[i] = new int[2, patterns[i].cycle.Split(' ').Length];
		return r;
	}

	static bool fits(int items, int n)
	{
		return n > 0 && (items == ANY || items == n || (items == ODD && n % 2 == 1) || (items == EVEN && n % 2 == 0));
	}

	public static ThrowType getThrowType(bool same, bool low)
	{
		return low ? ThrowType.LOW : same ? ThrowType.SAME_HAND : ThrowType.CROSS;
	}

	/// <summary>
	/// The name shown to the player: "Half Box", "4-4-1-3".
	/// </summary>
	public static string getTrick(TrickType type)
	{
		string s = type.ToString();
		return s.StartsWith("T_") ? string.Join("-", s.Substring(2).ToCharArray()) : Regex.Replace(s, "(?<=[a-z])(?=[A-Z])", " ");
	}

	/// <summary>
	/// Makes the tricks possible with n items available (adds them with no throws).
	/// </summary>
	public void init(int n)
	{
		foreach (var p in patterns)
		{
			if (fits(p.items, n))
				consequtiveThrows.TryAdd(p.type, 0);
		}
		for (TrickType t = TrickType.Clap; t <= TrickType.Flats; ++t)
			consequtiveThrows.TryAdd(t, 0);
	}

	public int getThrows(TrickType type)
	{
		int throws;
		return consequtiveThrows.TryGetValue(type, out throws) ? throws : 0;
	}

	public int countTricksPassed(int min)
	{
		int passed = 0;
		foreach (KeyValuePair<TrickType, int> trick in consequtiveThrows)
		{
			if (trick.Key != TrickType.None && trick.Value > 0 && trick.Value >= min)
				++passed;
		}
		return passed;
	}

	/// <summary>
	/// A new attempt: no throws for any trick, and the spot hidden.
	/// </summary>
	public void clear()
	{
		foreach (TrickType type in new List<TrickType>(consequtiveThrows.Keys))
			consequtiveThrows[type] = 0;
		runs = newRuns();
		flatRun = 0;
		clearSpot();
	}

	public void clearSpot()
	{
		spot.clear();
	}

	/// <summary>
	/// Adds a throw of n juggled items and updates every trick's run; a trick is named when its run first covers its
	/// cycle (two throws at least) and its count shown when the run reaches minCatches.
	/// </summary>
	public void evaluateTrick(int n, bool left, ThrowType type, int minCatches, bool flats)
	{
		this.minCatches = minCatches;
		char kind = type == ThrowType.CROSS ? 'X' : type == ThrowType.SAME_HAND ? 'S' : type == ThrowType.LOW ? 'L' : '?';
		bool synced = Time.time - lastTime <= SYNC_TIME;
		lastTime = Time.time;
		int[] best = new int[patterns.Length];
		for (int i = 0; i < patterns.Length; ++i)
		{
			string[] cycle = patterns[i].cycle.Split(' ');
			int[,] next = new int[2, cycle.Length];
			if (fits(patterns[i].items, n) && consequtiveThrows.ContainsKey(patterns[i].type))
			{
				for (int a = 0; a < 2; ++a)
				{
					for (int j = 0; j < cycle.Length; ++j)
					{
						bool b = cycle[j][0] == 'B';
						int before = runs[i][a, (j + cycle.Length - 1) % cycle.Length];
						if (cycle[j][1] == kind && (left == (a == 0)) != b && !(patterns[i].synced && b && (before == 0 || !synced)))
							best[i] = Math.Max(best[i], next[a, j] = before + 1);
					}
				}
			}
			runs[i] = next;
		}
		// A trick is not named while a longer run of a trick that was named goes on (the parts of a box are no news).
		int lead = 0;
		for (int i = 0; i < patterns.Length; ++i)
		{
			if (best[i] >= showAt(i))
				lead = Math.Max(lead, best[i]);
		}
		for (int i = 0; i < patterns.Length; ++i)
			count(patterns[i].type, best[i], best[i] < lead ? 0 : showAt(i));
		flatRun = flats && kind != '?' ? flatRun + 1 : 0;
		count(TrickType.Flats, flatRun, 1);
	}

	int showAt(int row)
	{
		return Math.Max(2, runs[row].GetLength(1));
	}

	/// <summary>
	/// Keeps the longest run of a possible trick; names it when the run is nameAt and shows the count at minCatches.
	/// </summary>
	void count(TrickType type, int run, int nameAt)
	{
		if (run == 0 || !consequtiveThrows.ContainsKey(type))
			return;
		consequtiveThrows[type] = Math.Max(consequtiveThrows[type], run);
		if (run == nameAt)
			showTrick(run, type, false);
		if (run == minCatches)
			showTrick(run, type, true);
	}

	void countOne(TrickType type)
	{
		int n = getThrows(type) + 1;
		count(type, n, n);
	}

	/// <summary>
	/// Shows the count (number) or the trick's name on the spot.
	/// </summary>
	public void showTrick(int count, TrickType type, bool number)
	{
		if (number)
			spot.showNumber(count);
		else
			spot.show(type);
	}

	public void clap(int n)
	{
		countOne(TrickType.Clap);
	}

	public void pirouette(bool isDouble, int n)
	{
		countOne(isDouble ? TrickType.DoublePirouette : TrickType.Pirouette);
	}

	public void balance(int n)
	{
		countOne(TrickType.Balance);
	}
}
