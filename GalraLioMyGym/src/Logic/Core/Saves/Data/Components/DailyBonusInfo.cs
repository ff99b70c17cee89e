/*
 * Saved state of one daily bonus day: its day number and whether the user accepted it.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class DailyBonusInfo
    {
        [JsonProperty("dayNumber")]
        public int DayNumber { get; set; }

        [JsonProperty("acceptedByUser")]
        public bool AcceptedByUser { get; set; }
    }
}
