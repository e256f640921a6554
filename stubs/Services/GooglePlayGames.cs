// Stand-in for Google Play Games Services (GooglePlayGames, GooglePlayGames.BasicApi): no network, no account;
// Activate makes the local stand-in platform the active social platform.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder RequestEmail() { return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform instance;
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
		public static bool DebugLogEnabled { get; set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = instance = new PlayGamesPlatform();	// each start: signed out, nothing kept
			Debug.Log("Social: Google Play Games stand-in active");
			return Instance;
		}
	}
}
