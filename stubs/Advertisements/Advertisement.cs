// Stand-in for Unity Ads (advertisements): ready once initialized; every shown ad finishes.
using System;

namespace UnityEngine.Advertisements
{
	public enum PlacementState { Ready, NotAvailable, Disabled, Waiting, NoFill }
	public enum ShowResult { Failed, Skipped, Finished }
	public class ShowOptions { public Action<ShowResult> resultCallback; }

	public static class Advertisement
	{
		public static bool isInitialized;
		public static void Initialize(string gameId) => isInitialized = true;
		public static PlacementState GetPlacementState() => isInitialized ? PlacementState.Ready : PlacementState.NotAvailable;
		public static bool IsReady(string placementId) => isInitialized;
		/// <summary>
		/// Calls back at once with Finished; Unity Ads reports only after the ad closes.
		/// </summary>
		public static void Show(string placementId, ShowOptions options) => options?.resultCallback?.Invoke(ShowResult.Finished);
	}
}
