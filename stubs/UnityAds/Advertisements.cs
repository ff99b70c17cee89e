// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad service with a blank ad for every
// placement (rewarded video, interstitial or promo). Initialize loads it on the next frame; from
// then on IsReady is true and the placements are Ready, except while an ad is on screen; Show puts
// it on screen and calls back ShowResult.Finished (watched to its end) on the next frame.
using System;
using UnityEngine.Headless;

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
        static bool loaded;
        static bool showing;

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Engine.AtFrameStart(() => loaded = true);
        }

        public static bool IsReady() { return loaded && !showing; }
        public static bool IsReady(string placementId) { return IsReady(); }

        public static PlacementState GetPlacementState(string placementId)
        {
            if (!isInitialized) return PlacementState.NotAvailable;
            return IsReady() ? PlacementState.Ready : PlacementState.Waiting;
        }

        /// <summary>Shows the blank ad, which ends watched on the next frame; with no ad ready it fails at once.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReady())
            {
                Debug.LogWarning("Advertisement: no ad ready for placement " + (placementId ?? "(default)") + ".");
                if (callback != null) callback(ShowResult.Failed);
                return;
            }

            Debug.Log("Advertisement: showing the ad of placement " + (placementId ?? "(default)") + ".");
            showing = true;
            Engine.AtFrameStart(() =>
            {
                showing = false;
                Debug.Log("Advertisement: the ad of placement " + (placementId ?? "(default)") + " was watched.");
                if (callback != null) callback(ShowResult.Finished);
            });
        }
    }
}
