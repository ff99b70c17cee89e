/*
 * During the Xmas reward window, replaces every fruit slot on the wheel of fortune with a currency
 * slot paying 3 snowflakes. The slot keeps its weight, so the odds of landing on it do not change,
 * and all other slots pass through as the same objects.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.WheelOfFortune;
using GalraLio.Utils;
using CurrencyType = GalraLio.MyGym.Logic.Currencies.CurrencyType;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class XmasWheelItemsModifier : IWheelItemsModifier
    {
        [Inject] public XmasTimeline XmasTimeline { get; set; }

        public List<WheelItem> Modify(List<WheelItem> items)
        {
            // Outside the window, the input list itself is returned rather than a copy.
            if (!XmasTimeline.ItsTimeToModifyQuestsRewards) return items;
            // A new list is built, so the caller's list is never changed.
            var result = new List<WheelItem>();
            foreach (var item in items)
            {
                if (item.Type == WheelItemType.Fruit)
                {
                    // For example, a fruit slot with weight 20 becomes a 3-snowflake slot with
                    // weight 20.
                    result.Add(new WheelItem
                    {
                        Weight = item.Weight,
                        Type = WheelItemType.Currency,
                        Reward = new CurrencyReward(
                            3.Of(CurrencyType.XmasSnowflakes),
                            null
                        )
                    });
                }
                else result.Add(item);
            }

            return result;
        }
    }
}
