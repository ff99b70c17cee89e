namespace GalraLio.MyGym.View.UI.Quests
{
    using System.Linq;
    using Core.Timer;
    using MyGym.Data;
    using MyGym.Data.PlayerProfile;
    using Presentation.Providers;
    using UnityEngine;

    public class GymUnlockViewData
    {
        public string roomName;

        public string title;

        public string messageText;

        public GymUnlockViewDataType showType;

        public string priceText;
        public bool priceTextActive;
        public bool buttonBucksIconActive;

        public bool unlockTextActive;

        public Cost unlockCost;
        public IPlayerProfileInteractionProvider playerProfile;

        public TimerFloat timerViewData;

        /// <summary>
        /// Works out how many bucks would cover what the player lacks; the price and the bucks icon
        /// are shown only when the player cannot pay the full cost.
        /// </summary>
        public GymUnlockViewData(string roomName, string title, string message, Cost unlockCost,
            IPlayerProfileInteractionProvider profile)
        {
            this.roomName = roomName;
            this.title = title;
            this.messageText = message;
            this.showType = GymUnlockViewDataType.Resources;
            this.playerProfile = profile;
            this.unlockCost = unlockCost;

            var enoughMoney = profile.CanSpend(unlockCost, false);

            int priceInBucks = 0;
            switch (unlockCost.type)
            {
                case Cost.CostType.None:
                    break;
                case Cost.CostType.CoinsOnly:
                    if (!enoughMoney)
                    {
                        // Only the coins the player lacks are converted, for example cost 500 and
                        // 300 held converts 200.
                        priceInBucks += CurrencyExchange.CoinsToFitBucks(unlockCost.value - profile.coins);
                    }

                    break;
                case Cost.CostType.BucksOnly:
                    if (!enoughMoney)
                    {
                        // Bucks costs are charged in full when the player cannot pay them.
                        priceInBucks += unlockCost.value;
                    }

                    break;
                case Cost.CostType.ResourcesOnly:

                    // Each resource adds its bucks price times the units still missing; resources
                    // already held in full add nothing.
                    priceInBucks += unlockCost.resources
                        .Select(resource => new
                        {
                            resource,
                            needMoreCount =
                                Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key))
                        })
                        .Where(a => a.needMoreCount != 0)
                        .Select(a => CurrencyExchange.PriceInFitbucks(a.resource.Key) * a.needMoreCount)
                        .Sum();

                    break;
                case Cost.CostType.ResourcesAndCoins:

                    priceInBucks += unlockCost.resources
                        .Select(resource => new
                        {
                            resource,
                            needMoreCount =
                                Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key))
                        })
                        .Where(a => a.needMoreCount != 0)
                        .Select(a => CurrencyExchange.PriceInFitbucks(a.resource.Key) * a.needMoreCount)
                        .Sum();

                    // Coins are checked apart from enoughMoney, so a shortfall only in resources
                    // adds no coin part.
                    if (profile.coins < unlockCost.value)
                    {
                        priceInBucks += CurrencyExchange.CoinsToFitBucks(unlockCost.value - profile.coins);
                    }

                    break;
                // A new CostType must get its own case here, or this constructor throws.
                default: throw new System.ArgumentOutOfRangeException();
            }

            this.priceText = priceInBucks.ToString();
            this.priceTextActive = !enoughMoney;
            this.buttonBucksIconActive = !enoughMoney;

            this.unlockTextActive = true;
        }

        /// <summary>
        /// Timer view: the price and resource fields stay at their defaults.
        /// </summary>
        public GymUnlockViewData(string roomName, string title, string message,
            TimerFloat expandTimer)
        {
            this.roomName = roomName;
            this.title = title;
            this.messageText = message;

            this.showType = GymUnlockViewDataType.Timer;
            this.timerViewData = expandTimer;
        }

        public enum GymUnlockViewDataType
        {
            Timer,
            Resources
        }

        public class GymUnlockResourceViewData
        {
            public Sprite sprite;

            public bool isGreen;
            public int value;

            public GymUnlockResourceViewData(Sprite sprite, int value, bool isGreen)
            {
                this.sprite = sprite;
                this.value = value;
                this.isGreen = isGreen;
            }
        }
    }
}
