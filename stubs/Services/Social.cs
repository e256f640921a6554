// Stand-in for the social platform services (UnityEngine.Social, UnityEngine.SocialPlatforms, .GameCenter): a local
// platform signs a local player in; scores and achievements are kept in memory, logged and answered true.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active
		{
			// Defaults to the Local platform everywhere, whereas Unity picks Game Center on iOS.
			get { return active ?? (active = new Local()); }
			set { active = value; }
		}
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowLeaderboardUI();
		void ShowAchievementsUI();
	}

	/// <summary>The local stand-in platform: keeps the best score per board and the progress per achievement.</summary>
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public bool authenticated { get; set; }
			public string userName { get { return "Local Player"; } }
			public void Authenticate(Action<bool> callback)
			{
				// Sign-in succeeds at once with no prompt, whereas a real platform can show UI or
				// fail.
				authenticated = true;
				Debug.Log("Social: signed in " + userName);
				if (callback != null) callback(true);
			}
		}

		readonly User user = new User();
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		public ILocalUser localUser { get { return user; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
			Debug.Log("Social: score " + score + " reported to " + board);
			if (callback != null) callback(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			achievements[achievementID] = progress;
			Debug.Log("Social: achievement " + achievementID + " at " + progress + "%");
			if (callback != null) callback(true);
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Social: leaderboards: " + (scores.Count == 0 ? "no scores" : string.Join(", ", scores.Select(p => p.Key + "=" + p.Value))));
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Social: achievements: " + (achievements.Count == 0 ? "none" : string.Join(", ", achievements.Select(p => p.Key + "=" + p.Value + "%"))));
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>Only here so the game's using compiles; the game calls nothing of Game Center.</summary>
	public class GameCenterPlatform : Local { }
}
