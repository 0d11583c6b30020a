// Stand-in for the Unity Ads service (UnityEngine.Advertisements): always ready; showing an ad finishes at once.
using System;

namespace UnityEngine.Advertisements
{
	/// <summary>How an ad show ended.</summary>
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	/// <summary>Options of Advertisement.Show.</summary>
	public class ShowOptions
	{
		/// <summary>Called when the ad ends.</summary>
		public Action<ShowResult> resultCallback { get; set; }
	}

	/// <summary>Shows ads.</summary>
	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get { return true; } }

		/// <summary>True: every placement is ready.</summary>
		public static bool IsReady(string placementId) { return true; }

		/// <summary>"Shows" the ad: the result callback gets Finished at once.</summary>
		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
