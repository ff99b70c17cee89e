/*
 * Saved state of one daily bonus slot: its reward cost and whether it has been claimed.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class DailyBonusItemData
    {
        [JsonProperty("reward")]
        public Cost Reward { get; set; }

        [JsonProperty("claimed")]
        public bool Claimed { get; set; }
    }
}
