/*
 * Defines the data for one wheel slot (its kind, the reward it grants and an integer weight) and
 * the two contracts around it. A provider hands out the finished slot list, and modifiers can be
 * registered with it; each one receives the current list and returns the list that takes its
 * place.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public enum WheelItemType
    {
        Currency,
        Juice,
        Fruit,
        SportResource,
        Expand,
        Storage,
        Repair
    }
    
    public class WheelItem
    {
        public WheelItemType Type { get; set; }
        public Reward Reward { get; set; }
        public int Weight { get; set; }
    }

    public interface IWheelItemsModifier
    {
        /// <summary>
        /// Callers use the returned list from here on, so it may be a different list from the one
        /// passed in.
        /// </summary>
        List<WheelItem> Modify(List<WheelItem> items);
    }

    public interface IWheelItemsProvider
    {
        List<WheelItem> GetItems();
        void RegisterWheelItemsModifier(IWheelItemsModifier modifier);
    }
}
