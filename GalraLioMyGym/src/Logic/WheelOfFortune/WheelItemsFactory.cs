/*
 * Turns one slot config into a WheelItem by looking up the creator registered for the config's
 * type. It injects that creator's dependencies and lets it build the item. An unknown type, a
 * creator reporting CanCreate false, or any exception while creating all yield a fallback item
 * worth 100 coins, so callers always get an item back.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.Utils;
using UnityEngine;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class WheelItemsFactory
    {
        /// <summary>
        /// There is one creator instance per type, kept for the factory's lifetime and reused
        /// across calls. Its random source therefore persists between items.
        /// </summary>
        private readonly IDictionary<WheelItemType, WheelItemCreator> creators = new Dictionary<WheelItemType, WheelItemCreator>
        {
            [WheelItemType.Currency] = new CurrencyWheelItemCreator(),
            [WheelItemType.Juice] = new JuiceItemCreator(),
            [WheelItemType.Expand] = new ExpandItemCreator(),
            [WheelItemType.Storage] = new StorageItemCreator(),
            [WheelItemType.Fruit] = new FruitItemCreator(),
            [WheelItemType.SportResource] = new SportResourceItemCreator(),
            [WheelItemType.Repair] = new RepairItemCreator(),
        };
        
        [Inject] public IInjectionBinder Binder { get; set; }

        /// <summary>
        /// A fresh object is made on every read. Type is not set, so it keeps the enum default,
        /// Currency.
        /// </summary>
        public WheelItem DefaultItem => new WheelItem
        {
            Reward = new CurrencyReward(100.Of(CurrencyType.Coins))
        };

        public WheelItem CreateItem(WheelItemConfig config)
        {
            try
            {
                // A type missing from the dictionary throws KeyNotFoundException here, which the
                // catch below turns into the default item.
                var creator = creators[config.Type];
                // Creators are built with new rather than by the injector, so their [Inject]
                // properties are filled here before any use.
                Binder.injector.Inject(creator);
                return creator.CanCreate ? creator.Create(config) : DefaultItem;
            }
            catch (Exception e)
            {
                Debug.LogError($"Error while trying to create Wheel Item: {e}, returning default");
                return DefaultItem;
            }
        }
    }
}
