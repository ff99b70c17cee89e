/*
 * Reports Wheel of Fortune prizes to analytics by listening to the prize-received signal. Currency
 * and resource rewards each log a money event first. Every prize then logs a collect game event
 * with the player's level and the reward's type and amount.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Modules.WheelOfFortune.Analytics
{
    public class WheelOfFortuneEventsRouter : AnalyticEventsRouter
    {
        [Inject] public WheelOfFortunePrizeReceived WheelOfFortunePrizeReceived { get; set; }
        [Inject] public ILogicPlayerProfile PlayerProfile { get; set; }

        protected override void Subscribe()
        {
            WheelOfFortunePrizeReceived.AddListener(OnPrizeReceived);
        }

        private void OnPrizeReceived(Reward reward)
        {
            // Reward types other than these two skip the money event but still reach the game
            // event below.
            switch (reward)
            {
                case CurrencyReward currencyReward:
                    Analytics.AddMoneyEvent(currencyReward.CurrencyType.ToString(), currencyReward.Amount,
                        new SpendingInfo("Wheel of Fortune", "Prize"), false);
                    break;
                case ResourcesReward resourcesReward:
                    // Resources are grouped under one "GameRes" currency name, and the specific
                    // resource id goes into the spending info instead.
                    Analytics.AddMoneyEvent("GameRes", resourcesReward.Amount,
                        new SpendingInfo("Wheel of Fortune", resourcesReward.Resource.Id), false);
                    break;
            }
            
            Analytics.GameEvent("WheelOfFortune Collect", 
                new GameEventParam("Player level", PlayerProfile.level),
                new GameEventParam("RewardName", reward.Type),
                new GameEventParam("RewardAmount", reward.Amount));
        }
        
        protected override void Unsubscribe()
        {
            // The null-conditional makes this a no-op when the signal was never injected.
            WheelOfFortunePrizeReceived?.RemoveListener(OnPrizeReceived);
        }
    }
}
