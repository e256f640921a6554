// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no network; every ad plays to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
			Debug.Log("Ads: initialized " + gameId);
		}

		public static bool IsReady() { return isInitialized; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Ads: showing " + placementId + " (finished)");
			// Calls back at once, inside Show; Unity Ads calls back only after the ad closes.
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
