/*
 * Wraps the Unity Ads SDK behind IPromoAdsNetwork. Rewarded videos all use one shared ShowOptions,
 * whose callback passes each result to the caller's handler and the watched event. Promo
 * placements get a per-call task instead. The showingAd and videoAvailableNotified flags are
 * shared state: ShowRewardedVideo sets showingAd until HandleShowResult clears it. UpdateAds,
 * polled by its caller, raises the availability event once, until a show, RequestRewardedVideo or
 * Reset clears the flag. The interstitial members always report nothing available.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Advertisements;
using GalraLio.MyGym.Core.PlatformSpecific;
using Random = System.Random;

namespace GalraLio.MyGym.Core.Advertisements.Networks
{
	public class UnityAdsScript : IPromoAdsNetwork
	{
		public event OnRewardedVideoAvailable onRewardedVideoAvailable;
		public event OnInterstitialAvailable onInterstitialAvailable;
		public event OnRewardedVideoWatched onRewardedVideoWatched;
		
		/// <summary>
		/// Handler for the current rewarded show only; ShowRewardedVideo clears it first, so a
		/// refused show leaves no earlier handler behind.
		/// </summary>
		private System.Action<ShowResult, int, string, double> callback;

		/// <summary>
		/// True from Advertisement.Show until HandleShowResult; while set, IsRewardedVideoAvailable
		/// returns false and UpdateAds raises nothing.
		/// </summary>
		private bool showingAd;

		/// <summary>
		/// Stops UpdateAds from raising onRewardedVideoAvailable on every poll once a listener has
		/// been told.
		/// </summary>
		private bool videoAvailableNotified;
		
		private readonly string zoneId;
		
		
		[Inject]
		public IUnityAdsIdProvider UnityAdsIdProvider { get; set; }
		
		public Func<bool> IsInterstitialAllowedProvider { get; set; }

		private readonly ShowOptions showOptions;


		public UnityAdsScript()
		{
			// Built once so every rewarded show reports to the same HandleShowResult.
			showOptions = new ShowOptions
			{
				resultCallback = HandleShowResult
			};
		}

		public void Init(bool canUsePersonalData)
		{
			// Initializes only on supported platforms and only the first time; any later call just
			// logs.
			if (Advertisement.isSupported && !Advertisement.isInitialized)
			{
				Advertisement.Initialize(UnityAdsIdProvider.UnityAdsId, false);
			}
			else
			{
				Debug.Log("Could not initialize ads");
			}
		}

		public void Reset()
		{
			callback = null;
			videoAvailableNotified = false;
			showingAd = false;
		}

		public bool IsRewardedVideoAvailable(string placement)
		{
			return !showingAd && Advertisement.IsReady(placement);
		}

		public bool ShowRewardedVideo(System.Action<ShowResult, int, string, double> callback, string placement = null)
		{
			this.callback = null;

			if (IsRewardedVideoAvailable(placement))
			{
				this.callback = callback;

				showingAd = true;
				videoAvailableNotified = false;
				Advertisement.Show(placement, showOptions);
				return true;
			}

			return false;
		}

		public void RequestInterstitial()
		{
		}

		public bool IsInterstitialAvailable(string placement)
		{
			return false;
		}

		public bool ShowInterstitial(string placement)
		{
			return false;
		}

		public void UpdateAds()
		{
			// IsReady() without a placement checks the default placement, not the one later passed
			// to ShowRewardedVideo.
			if (!videoAvailableNotified && !showingAd && Advertisement.IsReady())
			{
				if (onRewardedVideoAvailable != null)
				{
					onRewardedVideoAvailable();
					// Set only when a listener exists, so with no subscriber the next poll tries
					// again.
					videoAvailableNotified = true;
				}
			}
		}

		public void RequestRewardedVideo()
		{
			videoAvailableNotified = false;
		}

		private void HandleShowResult(ShowResult showResult)
		{
			// Cleared before the callback runs, so a handler can start another show at once.
			showingAd = false;
			switch (showResult)
			{
				case ShowResult.Finished:
					// Only Finished grants anything: amount 1 with currency "FitBucks"; Skipped
					// and Failed report 0 and an empty currency.
					callback?.Invoke(ShowResult.Finished, 1, "FitBucks", 0);
					onRewardedVideoWatched?.Invoke();
					break;

				case ShowResult.Skipped:
					Debug.Log("The ad was skipped before reaching the end.");
					callback?.Invoke(ShowResult.Skipped, 0, "", 0);
					break;

				case ShowResult.Failed:
					Debug.LogError("The ad failed to be shown.");
					callback?.Invoke(ShowResult.Failed, 0, "", 0);
					break;
			}
		}
		
		public void SetupCurLevel(int level)
		{
		}

		public void SetupInAppsCount(int count)
		{
		}

		public Task ShowPromoAsync(string placement)
		{
			var tcs = new TaskCompletionSource<ShowResult>();
			if(IsPromoAvailable(placement))
			{
				// This local ShowOptions hides the field, so promo results never reach callback,
				// showingAd or onRewardedVideoWatched.
				var showOptions = new ShowOptions()
				{ 
					resultCallback = showRes =>  tcs.SetResult(showRes)
				};
				Advertisement.Show(placement, showOptions);
				return tcs.Task;
			}
			
			return Task.FromResult(ShowResult.Failed);
		}

		public bool IsPromoAvailable(string placement)
		{
			// Unlike IsRewardedVideoAvailable, this ignores showingAd.
			return Advertisement.GetPlacementState(placement) == PlacementState.Ready;
		}
	}
}
