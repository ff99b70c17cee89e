/*
 * JSON-saved daily bonus state: the current day index and whether the user accepted it.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.DailyBonus
{
    [JsonObject]
    public class DailyBonusData
    {
        public int dayIdx = 0;
        public bool acceptedByUser = false;
    }
}
