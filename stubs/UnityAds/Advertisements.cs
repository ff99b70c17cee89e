// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad service that initializes but never
// has an ad ready. IsReady is always false, placements report no fill, and Show calls back
// ShowResult.Failed at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed = 0,
        Skipped = 1,
        Finished = 2
    }

    public enum PlacementState
    {
        Ready = 0,
        NotAvailable = 1,
        Disabled = 2,
        Waiting = 3,
        NoFill = 4
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady() { return false; }
        public static bool IsReady(string placementId) { return false; }

        public static PlacementState GetPlacementState(string placementId)
        {
            return isInitialized ? PlacementState.NoFill : PlacementState.NotAvailable;
        }

        /// <summary>No ad is ever ready, so showing one fails at once.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.LogWarning("Advertisement: no ad ready for placement " + (placementId ?? "(default)") + ".");
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
