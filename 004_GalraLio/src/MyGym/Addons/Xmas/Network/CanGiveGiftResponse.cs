using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Addons.Xmas.Logic;

namespace GalraLio.MyGym.Addons.Xmas.Network
{
    public class CanGiveGiftResponse
    {
        /// <summary>
        /// Read from "status" as the enum member name, not a number.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CanGiveGiftStatus CanGiveGift { get; set; }
    }
}
