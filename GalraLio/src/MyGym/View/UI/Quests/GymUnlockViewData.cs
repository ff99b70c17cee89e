namespace GalraLio.MyGym.View.UI.Quests
{
    using Logic.Common.SkipLogic;
    using Logic.Shop.Items;
    using MyGym.Data;
    using MyGym.Data.Room;
    using Presentation.Providers;
    using UnityEngine;

    /// <summary>
    /// What the unlock window shows for a locked room: either the price of unlocking it
    /// (Resources) or the running unlock process that can be skipped (Timer).
    /// </summary>
    public class GymUnlockViewData
    {
        public RoomType RoomName { get; }

        public string Title { get; }

        public string MessageText { get; }

        public GymUnlockViewDataType ShowType { get; }

        /// <summary>Bucks that would cover what the player lacks; "0" when the player can pay.</summary>
        public string PriceText { get; }
        public bool PriceTextActive { get; }
        public bool ButtonBucksIconActive { get; }

        public bool UnlockTextActive { get; }

        /// <summary>Price of the unlock; null in Timer mode.</summary>
        public Cost UnlockCost { get; }
        public IPlayerProfileInteractionProvider PlayerProfile { get; }

        /// <summary>The unlock process; null in Resources mode.</summary>
        public ISkippable Skippable { get; }

        /// <summary>
        /// Resources mode. The bucks price is the shortage of the player (coins, bucks and
        /// resources they lack) converted to bucks; price and bucks icon are shown only when the
        /// player cannot pay the full cost.
        /// </summary>
        public GymUnlockViewData(RoomType roomName, string title, string message, Cost unlockCost,
            IPlayerProfileInteractionProvider profile)
        {
            RoomName = roomName;
            Title = title;
            MessageText = message;
            ShowType = GymUnlockViewDataType.Resources;
            PlayerProfile = profile;
            UnlockCost = unlockCost;

            var price = unlockCost.ToItemPrice();
            var enoughMoney = profile.CanSpend(price);
            var priceInBucks = enoughMoney ? 0 : profile.GetShortageCost(price).ToFitBucks().Amount;

            PriceText = priceInBucks.ToString();
            PriceTextActive = !enoughMoney;
            ButtonBucksIconActive = !enoughMoney;
            UnlockTextActive = true;
        }

        /// <summary>
        /// Timer mode: the price fields stay at their defaults; the window shows the time left
        /// of the skippable process and its skip price.
        /// </summary>
        public GymUnlockViewData(RoomType roomName, string title, string message, ISkippable skippable)
        {
            RoomName = roomName;
            Title = title;
            MessageText = message;
            ShowType = GymUnlockViewDataType.Timer;
            Skippable = skippable;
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
