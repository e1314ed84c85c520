// Stand-in for the Unity Ads service (UnityEngine.Advertisements): supported, ready after Initialize, every Show is a finished view.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		/// <summary>Called with the result once the ad is over.</summary>
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static bool initialized;

		public static bool isSupported { get { return true; } }

		public static void Initialize(string gameId, bool testMode)
		{
			initialized = true;
		}

		/// <summary>True once Initialize was called: every zone has an ad ready.</summary>
		public static bool IsReady(string zoneId)
		{
			return initialized;
		}

		/// <summary>No ad is played here: the view counts as watched to the end.</summary>
		public static void Show(string zoneId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Finished);
		}
	}
}
