using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Save data and its guard: the version file holds a digest of the save file, made with this
/// device's id, so a save changed outside the game or copied from another device is not loaded.
/// </summary>
public class Version
{
	/// <summary>
	/// The purchased mark that GameManager.save writes as n; an unpaid save holds the seconds since
	/// start instead, which never reach this value.
	/// </summary>
	public const int BUILD_ID = 1247102796;
	const int MAJOR = 3, MINOR = 0;

	static GameManager.VersionData_v1 loaded;

	[Serializable]
	public class GameData_v3
	{
		public string id;
		public int nO;
		public int tO;
		public bool b;
		public bool s;
		public int[] c0;
		public int[] c1;
		public int[] c2;
		public int l;
		public int maxS;
		public float maxH;
		public bool gpgs;
		public int n;
		public float h;
		public float cal;
		public int j;
		public GameData_v3()
		{
			c0 = new int[8];
			c1 = new int[8];
			c2 = new int[8];
		}
	}

	/// <summary>
	/// SHA-256 over the device id and every char of the save text, as hex.
	/// </summary>
	static string digest(string saveText)
	{
		string text = SystemInfo.deviceUniqueIdentifier + "|" + BUILD_ID + "|" + saveText;
		return Convert.ToHexString(SHA256.HashData(MemoryMarshal.AsBytes(text.AsSpan())));
	}

	public static GameManager.VersionData_v1 store(string saveText)
	{
		GameManager.VersionData_v1 version = new GameManager.VersionData_v1();
		version.major = MAJOR;
		version.minor = MINOR;
		version.build = BUILD_ID;
		version.m = digest(saveText);
		loaded = version;
		return version;
	}

	public static void set(GameManager.VersionData_v1 version)
	{
		loaded = version;
	}

	public static bool exists(string saveText)
	{
		return loaded != null && loaded.m != null && saveText != null && loaded.m == digest(saveText);
	}

	public static bool exists(int n)
	{
		return n == BUILD_ID;
	}

	public static bool equals(string id)
	{
		return id != null && id == SystemInfo.deviceUniqueIdentifier;
	}
}
