/*
 * Builds a currency wheel item from a config row. The subtype is parsed as a CurrencyType name and
 * None is rejected. The amount comes from CalculateAmount and is wrapped in a CurrencyReward,
 * keeping the config weight.
 */
using System;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class CurrencyWheelItemCreator : WheelItemCreator
    {
        [Inject]
        public CurrencyFactory CurrencyFactory { get; set; }

        public override WheelItem Create(WheelItemConfig config)
        {
            // Enum.Parse throws for an unknown name, and the None check throws;
            // WheelItemsFactory.CreateItem catches both and returns its default item.
            var type = (CurrencyType) Enum.Parse(typeof(CurrencyType), config.Subtype);

            if (type == CurrencyType.None)
            {
                throw new Exception("Currency type can not be None");
            }

            return new WheelItem
            {
                Type = WheelItemType.Currency,
                Reward = new CurrencyReward(CurrencyFactory.Create(type, CalculateAmount(config))),
                Weight = config.Weight
            };
        }
    }
}
