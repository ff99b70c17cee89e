/*
 * Holds daily bonus state: bonus data, item logic objects, and small JSON shapes for day number,
 * acceptance, reward and claim flags.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Logic.Quests.DailyBonus;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("DailyBonus")]
    public class DailyBonusSaveModel : IComponentSave
    {
        // can be null
        public DailyBonusDataNew data;

        /// <summary>
        /// This field has no JsonProperty attribute, so it is written under its own field name,
        /// items.
        /// </summary>
        public DailyBonusItemLogicNew[] items;
    }

    /// <summary>
    /// DailyBonusInfo, DailyBonusItem and DailyBonusItemData only fix their JSON key names. They
    /// hold no logic.
    /// </summary>
    public class DailyBonusInfo
    {
        [JsonProperty("dayNumber")]
        public int DayNumber { get; set; }

        [JsonProperty("acceptedByUser")]
        public bool AcceptedByUser { get; set; }
    }

    public class DailyBonusItem
    {
        [JsonProperty("data")]
        public DailyBonusItemData Data { get; set; }
    }

    public class DailyBonusItemData
    {
        [JsonProperty("reward")]
        public Cost Reward { get; set; }

        [JsonProperty("claimed")]
        public bool Claimed { get; set; }
    }
}
