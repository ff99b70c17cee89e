/*
 * Wraps one daily bonus item's saved state under the JSON key "data".
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class DailyBonusItem
    {
        [JsonProperty("data")]
        public DailyBonusItemData Data { get; set; }
    }
}
