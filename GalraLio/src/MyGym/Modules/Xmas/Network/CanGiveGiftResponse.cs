/*
 * The server's answer to the can-give-gift check. The "status" field is read as a
 * CanGiveGiftStatus member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Modules.Xmas.Logic;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public class CanGiveGiftResponse
    {
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CanGiveGiftStatus CanGiveGift { get; set; }
    }
}
