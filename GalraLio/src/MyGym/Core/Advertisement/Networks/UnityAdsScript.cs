using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace GalraLio.MyGym.Core.Advertisement.Networks
{
    public class UnityAdsScript : IAdvertisementNetwork
    {
        public event OnRewardedVideoAvailable onRewardedVideoAvailable;
        public event OnRewardedVideoWatched   onRewardedVideoWatched;

        private Action<ShowResult, Int32, String> callback;

        // Track the status of the video state so that buttons can be responsive.
        bool showingAd = false;

        // Track the status of whether the video can be shown.
        bool videoAvailableNotified;

        // Used for the Show options
        ShowOptions showOptions;

        public UnityAdsScript(String zoneId) {
            showOptions         = new ShowOptions();
            showOptions.resultCallback = HandleShowResult;

            this.zoneId = zoneId;
        }

        private string zoneId;

        /// <summary>
        /// Displays a Rewarded Ad.
        /// </summary>
        public Boolean ShowRewardedAd(Action<ShowResult, int, String> callback, string placement = null)
        {
            // The previous callback is cleared first, so a refused request cannot later receive
            // the result of an earlier ad.
            this.callback = null;
            // Availability is checked against the placement when one is given, and the ad below is
            // shown for that same placement, or for zoneId when none is given.
            if (placement == null ? IsRewardedVideoAvailable() : IsRewardedVideoAvailable(placement))
            {
                this.callback  = callback;
                // Mark that we are showing an ad so that we can update button states.
                showingAd      = true;

                // Request a Rewarded Ad
                videoAvailableNotified = false;
                UnityEngine.Advertisements.Advertisement.Show(placement ?? zoneId, showOptions);
                return true;
            }
            return false;
        }

        // Returns true if a video is ready to show.
        public Boolean IsRewardedVideoAvailable() {
            // While an ad is playing this reports false, which keeps a second Show from starting
            // before HandleShowResult runs.
            return !showingAd && UnityEngine.Advertisements.Advertisement.IsReady(zoneId);
        }

        public Boolean IsRewardedVideoAvailable(String placement)
        {
            return !showingAd && UnityEngine.Advertisements.Advertisement.IsReady(placement);
        }


        /// <summary>
        /// Setups the environment.
        /// </summary>
        public void Init()
        {

        }

        /// <summary>
        /// Updates the Advertising services internal logic.
        /// </summary>
        public void UpdateAds() {

            // If the video is available notify any delegate that subscribes to the event.
            if (!videoAvailableNotified && IsRewardedVideoAvailable() && onRewardedVideoAvailable != null) {
                onRewardedVideoAvailable();
                // Set only after the event fires, so subscribers hear of availability once until a
                // show or RequestRewardedVideo clears it.
                videoAvailableNotified = true;
            }
        }

        public void RequestRewardedVideo()
        {
            // Clearing the flag lets the next UpdateAds announce availability again.
            videoAvailableNotified = false;
        }

        /// <summary>
        /// Handles the result of a shown ad.
        /// </summary>
        /// <param name="result">Result.</param>
        void HandleShowResult(UnityEngine.Advertisements.ShowResult result) {

            // Reset before the callbacks run, so a callback can start another ad straight away.
            showingAd = false;

            switch (result) {

                // The ad was successfully shown.
            case UnityEngine.Advertisements.ShowResult.Finished:
                // A finished view grants one unit named "FitBucks"; skipped and failed results
                // pass zero and an empty name.
                if (callback != null)
                    callback(ShowResult.Finished, 1, "FitBucks");

                // Notify any subscribers that the reward has completed.
                if (onRewardedVideoWatched != null)
                    onRewardedVideoWatched();

                break;

                // The player skipped the video - DO NOT REWARD!
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                if (callback != null)
                    callback(ShowResult.Skipped, 0, String.Empty);
                break;

                // There was an error and the video could not be played.
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                if (callback != null)
                    callback(ShowResult.Failed, 0, String.Empty);
                break;
            }
        }

        /// <summary>
        /// Both setters do nothing for this network.
        /// </summary>
        public void SetupCurLevel(int level) { }
        public void SetupInAppsCount(int count) { }
    }
}
