/*
 * Builds a currency wheel slot from config. Enum.Parse reads Subtype as a CurrencyType name and
 * throws when no name matches, None is rejected explicitly, and CalculateAmount supplies the
 * amount.
 */
using System;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class CurrencyWheelItemCreator : WheelItemCreator
    {
        [Inject] public CurrencyFactory CurrencyFactory { get; set; }

        public override WheelItem Create(WheelItemConfig config)
        {
            var type = (CurrencyType)Enum.Parse(typeof(CurrencyType), config.Subtype);

            if (type == CurrencyType.None)
            {
                throw new Exception("Currency type can not be None");
            }

            return new WheelItem
            {
                Type = WheelItemType.Currency,
                Reward = new CurrencyReward(CurrencyFactory.Create(type, CalculateAmount(config)), null, false),
                Weight = config.Weight
            };
        }
    }
}
