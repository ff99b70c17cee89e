/*
 * An incoming message about a Christmas gift from another player, carrying the sender, whether
 * they have a social network, and their name, id and network.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Modules.Xmas.Network
{
    public class ChristmasGiftMessage : Message
    {
        [JsonProperty("sender")]
        public string Sender { get; set; }

        [JsonProperty("sender_has_network")]
        public bool HasSocialNetwork { get; set; }

        [JsonProperty("sender_name")]
        public string SenderName { get; set; }

        [JsonProperty("sender_id")]
        public string SenderId { get; set; }

        /// <summary>
        /// The network is written as the enum member name, so renaming a NetworkType member changes
        /// the JSON.
        /// </summary>
        [JsonProperty("sender_network")]
        [JsonConverter(typeof(StringEnumConverter))]
        public NetworkType Network { get; set; }

        /// <summary>
        /// This message always reports itself as outdated, and its arrival handler does nothing.
        /// </summary>
        public override bool IsOutdated => true;

        public override void OnMessageArrived() { }
    }
}
