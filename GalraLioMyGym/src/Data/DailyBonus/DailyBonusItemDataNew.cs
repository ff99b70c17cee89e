/*
 * JSON-saved daily bonus item: its reward cost and whether it was claimed.
 */
using Newtonsoft.Json;
namespace GalraLio.MyGym.Data.DailyBonus
{
    [JsonObject]
    public class DailyBonusItemDataNew
    {
        public Cost reward = new Cost();
        public bool claimed = false;
    }
}
