/*
 * Grants a one-time FitBucks reward the first time Facebook reaches LoggedInAndSynced while the
 * game is in main mode. Initialize subscribes to network state changes and to game-mode context
 * removal, whose handler removes both listeners. On a qualifying event it gives the reward, sets
 * wasFBConnected, requests a save on this frame and logs an analytics event with the player's
 * level.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;


namespace GalraLio.MyGym.Core.Social
{
	public class FacebookBonusListener
	{
		[Inject] public SocialNetworkStateChanged SocialNetworkStateChanged { get; set; }
		
		[Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }
		 
		[Inject] public Game Game { get; set; }
		
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		
		[Inject] public ISocialManager SocialManager { get; set; }
		
		[Inject] public IAnalytics Analytics { get; set; }
		
		[Inject] public IRewarder Rewarder { get; set; }
		
		[Inject] public SaveRequested SaveRequested { get; set; }
		
		public void Initialize()
		{
			SocialNetworkStateChanged.AddListener(OnNetworkStateChanged);
			GameModeContextRemoved.AddListener(OnGameModeContextRemoved);
		}


		private void OnGameModeContextRemoved()
		{
			// Unsubscribes both signals, including this handler itself, so the listener stops
			// reacting once the context is gone.
			SocialNetworkStateChanged?.RemoveListener(OnNetworkStateChanged);
			GameModeContextRemoved?.RemoveListener(OnGameModeContextRemoved);
		}

		private void OnNetworkStateChanged(SocialNetworkType socialNetworkType, SocialNetworkState loginResult)
		{
			// Events outside main mode are dropped without setting wasFBConnected, so a later
			// main-mode login can still earn the reward.
			if (!Game.IsInMainMode)
				return;

			if (!PlayerProfile.wasFBConnected && socialNetworkType == SocialNetworkType.Facebook &&
			    loginResult == SocialNetworkState.LoggedInAndSynced)
			{
				// The reward amount comes from the balance data table.
				var reward = DataTables.instance.balanceData.Social.facebookConnectReward;
				Rewarder.GiveReward(new CurrencyReward(CurrencyExt.Of<FitBucks>(reward), 
					new SpendingInfo("Facebook", "Connection"), false));
				// The flag is set and a save requested right after the reward, so wasFBConnected
				// blocks a second grant.
				PlayerProfile.wasFBConnected = true;
				SaveRequested.Dispatch(SaveType.OnThisFrame);
				Analytics.GameEvent("Connect to Facebook", new GameEventParam("Level", PlayerProfile.level));
			}
		}
	}
}
