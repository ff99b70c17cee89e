/*
 * Maps each config row to a wheel item through one creator per WheelItemType. Creators are built
 * once and injected again before every use. Any failure, a missing creator, or a creator that
 * cannot create falls back to a 100-coin default item.
 */
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelItemsFactory
    {
        [Inject] 
        public IInjectionBinder Binder { get; set; }
        /// <summary>
        /// Each read builds a new item with 100 coins; its Type is the enum default and its Weight
        /// is 0.
        /// </summary>
        public WheelItem DefaultItem
        {
            get
            {
                var item = new WheelItem();
                item.Reward = new CurrencyReward(100.Of(Currencies.CurrencyType.Coins));
                return item;
            }
        }

        /// <summary>
        /// One shared creator per kind; its Random instance persists across calls.
        /// </summary>
        private readonly IDictionary<WheelItemType, WheelItemCreator> creators =
            new Dictionary<WheelItemType, WheelItemCreator>
            {
                {WheelItemType.Currency, new CurrencyWheelItemCreator()},
                {WheelItemType.Juice, new JuiceItemCreator()},
                {WheelItemType.Expand, new ExpandItemCreator()},
                {WheelItemType.Storage, new StorageItemCreator()},
                {WheelItemType.Fruit, new FruitItemCreator()},
                {WheelItemType.SportResource, new SportResourceItemCreator()},
                {WheelItemType.Repair, new RepairItemCreator()}
            };

        public WheelItem CreateItem(WheelItemConfig config)
        {
            try
            {
                // A type with no entry throws KeyNotFoundException, which is caught below.
                var creator = this.creators[config.Type];
                Binder.injector.Inject(creator);
                if (creator.CanCreate)
                    return this.creators[config.Type].Create(config);
            }
            catch (Exception e)
            {
                Debug.LogError($"Error while trying to create Wheel Item: {e}, returning default");
            }

            // Reached on exceptions and whenever CanCreate is false.
            return this.DefaultItem;
        }
    }
}
