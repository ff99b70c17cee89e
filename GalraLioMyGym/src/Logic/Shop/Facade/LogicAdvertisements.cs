/*
 * Wraps the Advertisements singleton with level gates read from data tables, so ads are requested
 * or shown only once the player is high enough. Interstitials are tried at session start, after
 * daily activities and after achievement claims. Each of these needs both its placement's MinLevel
 * and the global interstitial StartLevel. Rewarded videos keep Game.NoReloadAfterPause set while
 * they play, and they report finished views to analytics before the caller's callback runs. Start
 * subscribes to the level-up, daily-activity and achievement signals, and CleanUp removes the same
 * three.
 */
namespace GalraLio.MyGym.Logic.Shop.Facade
{
	using MyGym.Core.Advertisements;
	using MyGym.Core.Analytics;
	using MyGym.Data;
	using MyGym.Logic.Core;
	using MyGym.Logic.Currencies;
	using MyGym.Logic.FacadesBase;
	using MyGym.Logic.PlayerProfile;
	using MyGym.Logic.Player.Wallet;
	using System;
	using MyGym.Core.Strange.Signals;
	using MyGym.Core.EventSystem;
	using UnityEngine.Advertisements;
	using System.Threading.Tasks;
	using MyGym.Presentation.Facades;

	public class LogicAdvertisements : LogicComponent<PresentationAdvertisements, LogicAdvertisements>
	{
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public LevelUpSignal LevelUpSignal { get; set; }
		[Inject] public IWallet Wallet { get; set; }
		[Inject] public Game Game { get; set; }
		[Inject] public AchievementClaimed AchievementClaimed { get; set; }

		protected override void Start()
		{
			base.Start();
			LevelUpSignal?.AddListener(OnLevelUp);
			// When the game count is zero, an interstitial is only preloaded; later sessions try
			// to show the FriendVisit one. Example: with MinLevel 3, StartLevel 5 and player level
			// 4, this check passes but RequestShowInterstitial still refuses.
			if (Game.GameStateGameCount == 0)
			{
				this.RequestInterstitial();
			}
			else
			{
				PlacementConfig interstitialFriendVisit = DataTables.instance.InterstitialAdsPlacements.FriendVisit;
				if (this.PlayerProfile.level >= interstitialFriendVisit.MinLevel)
				{
					this.RequestShowInterstitial(interstitialFriendVisit.PlacementStr);
				}
			}

			StaticEvent<Achievements.CompleteDailyActivity.Delegate>.Event += OnCompleteDailyActivityEvent;
			AchievementClaimed.AddListener(OnAchievementClaimedSignal);
		}

		protected override void CleanUp()
		{
			base.CleanUp();

			LevelUpSignal?.RemoveListener(OnLevelUp);
			StaticEvent<Achievements.CompleteDailyActivity.Delegate>.Event -= OnCompleteDailyActivityEvent;
			AchievementClaimed.RemoveListener(OnAchievementClaimedSignal);
		}

		private void OnLevelUp(int lvl)
		{
			// Every level-up asks for a rewarded video. An interstitial is requested only on
			// reaching exactly the start level, the first level at which interstitials are
			// allowed. The check reads the profile level, not the lvl argument.
			Advertisements.instance.RequestRewardedVideo();

			if (this.PlayerProfile.level == DataTables.instance.InterstitialAdsSettings.StartLevel)
			{
				Advertisements.instance.RequestInterstitial();
			}
		}

		public bool IsRewardedVideoAvailable(string placement, bool noLimits = false)
		{
			// The TV box placement has its own extra level threshold. Every placement also needs
			// the global rewarded-video start level and a video the SDK reports as available.
			if (placement == DataTables.instance.AdvertisementBalance.placementTVBox &&
				this.PlayerProfile.level < DataTables.instance.AdvertisementBalance.enableOnTVLevel)
			{
				return false;
			}

			return this.PlayerProfile.level >= DataTables.instance.RewardedVideoGlobalsConfig.StartLevel &&
				Advertisements.instance.IsRewardedVideoAvailable(placement, noLimits);

		}

		public void RequestRewardedVideo()
		{
			Advertisements.instance.RequestRewardedVideo();
		}

		public bool ShowRewardedVideo(Action<bool, Data.Cost> callback, string placement)
		{
			// Stays true from here until the ad callback runs, and is reset at once when showing
			// fails, so a video that never started does not leave it set.
			Game.NoReloadAfterPause = true;
			bool success = Advertisements.instance.ShowRewardedVideo(
				delegate (ShowResult result, int count, string currencyName, double eCpm)
				{
					Game.NoReloadAfterPause = false;
					// Analytics count only finished views. Skipped or failed views still reach the
					// caller, with false.
					if (result == ShowResult.Finished)
					{
						SendRewardedVideoAnalytics(placement, eCpm);
					}

					// With no currency name the callback still runs, with a None cost that carries no
					// reward amount of its own.
					if (currencyName == null)
					{
						callback(result == ShowResult.Finished, new Data.Cost(Data.Cost.CostType.None, 0, 1));
						return;
					}

					Data.Cost.CostType costType;
					// Currency names are matched by substring. A name containing FitBucks maps to
					// bucks, as does a name containing neither known word; a name containing only
					// Coins maps to coins. Example: "Coins" with count 50 gives a coins-only cost
					// of 50.
					if (currencyName.Contains("FitBucks"))
					{
						costType = Data.Cost.CostType.BucksOnly;
					}
					else if (currencyName.Contains("Coins"))
					{
						costType = Data.Cost.CostType.CoinsOnly;
					}
					else
					{
						costType = Data.Cost.CostType.BucksOnly;
					}
					callback(result == ShowResult.Finished, new Data.Cost(costType, count, 1));
				}, placement);

			if (!success)
			{
				Game.NoReloadAfterPause = false;
			}
			return success;

		}
		public bool ShowRewardedVideo(Action<bool> callback, string placement)
		{
			// Handles the flag the same way as the overload above, but the caller learns only
			// whether the video finished.
			Game.NoReloadAfterPause = true;
			bool success = Advertisements.instance.ShowRewardedVideo(
				delegate (ShowResult result, int count, string currencyName, double eCpm)
				{
					Game.NoReloadAfterPause = false;
					if (result == ShowResult.Finished)
					{
						SendRewardedVideoAnalytics(placement, eCpm);
					}

					callback(result == ShowResult.Finished);
				}, placement);

			if (!success)
			{
				Game.NoReloadAfterPause = false;
			}
			return success;
		}

		public void RequestInterstitial()
		{
			// Below the start level the request is skipped without any message.
			if (this.PlayerProfile.level >= DataTables.instance.InterstitialAdsSettings.StartLevel)
				Advertisements.instance.RequestInterstitial();
		}

		public bool IsInterstitialAvailable(string placement)
		{
			return this.PlayerProfile.level >= DataTables.instance.InterstitialAdsSettings.StartLevel && Advertisements.instance.IsInterstitialAvailable(placement);
		}

		public bool RequestShowInterstitial(string placement)
		{
			// Returns false both below the start level and when the SDK shows nothing.
			if (this.PlayerProfile.level < DataTables.instance.InterstitialAdsSettings.StartLevel)
				return false;

			if (Advertisements.instance.ShowInterstitial(placement))
			{
				return true;
			}
			return false;
		}

		public void RequestShowPromo(string placement)
		{
			// Starts the promo without waiting for it; ShowPromoAsync below returns the same task
			// for callers that need to await it.
			Advertisements.instance.ShowPromoAsync(placement);
		}

		public void ConfirmRewardedAd(Data.Cost reward)
		{
			// A reward of type None means no reward was set, so nothing is granted.
			if (reward.type != Data.Cost.CostType.None)
			{
				// The reward is converted to an item price and added to the profile as a
				// rewarded-video gain.
				PlayerProfile.AddPriceAsReward(reward.ToItemPrice(), new SpendingInfo("RewardedVideo", "RewardedVideo"), true, true);
			}
			else
			{
				Debug.LogWarning("LogicShop:ConfirmRewardedAd: trying to claim reward for advertisement without it being set to something.");
			}
		}

		private void SendRewardedVideoAnalytics(string placement, double eCpm)
		{
			GameEventParam[] parameters;
			// The Ad Source parameter is sent only when a placement is known; the other four
			// fields are sent in both cases.
			if (placement != null)
			{
				parameters = new GameEventParam[]
				{
					new GameEventParam("Level", PlayerProfile.level),
					new GameEventParam("Current FitBucks", Wallet.GetAmountOf(CurrencyType.FitBucks)),
					new GameEventParam("Current Coins", Wallet.GetAmountOf(CurrencyType.Coins)),
					new GameEventParam("Ad Source", placement),
					new GameEventParam("eCpm", eCpm)
				};
			}
			else
			{
				parameters = new GameEventParam[]
				{
					new GameEventParam("Level", PlayerProfile.level),
					new GameEventParam("Current FitBucks", Wallet.GetAmountOf(CurrencyType.FitBucks)),
					new GameEventParam("Current Coins", Wallet.GetAmountOf(CurrencyType.Coins)),
					new GameEventParam("eCpm", eCpm)
				};
			}

			Analytics.GameEvent("Watch VideoAd", parameters);
		}

		private void OnCompleteDailyActivityEvent()
		{
			// Uses the same two-threshold check as the session-start interstitial, with the
			// daily-quest placement.
			PlacementConfig interstitialDailyQuestClaim = DataTables.instance.InterstitialAdsPlacements.DailyQuestClaim;
			if (this.PlayerProfile.level >= interstitialDailyQuestClaim.MinLevel)
			{
				this.RequestShowInterstitial(interstitialDailyQuestClaim.PlacementStr);
			}
		}

		private void OnAchievementClaimedSignal()
		{
			// Uses the same check again, with the achievement-claim placement.
			PlacementConfig interstitialAchievementClaim = DataTables.instance.InterstitialAdsPlacements.AchievementClaim;
			if (this.PlayerProfile.level >= interstitialAchievementClaim.MinLevel)
			{
				this.RequestShowInterstitial(interstitialAchievementClaim.PlacementStr);
			}
		}

		public Task ShowPromoAsync(string offerPlacement)
		{
			return Advertisements.instance.ShowPromoAsync(offerPlacement);
		}

    }
}
