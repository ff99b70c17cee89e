/*
 * JSON model of a received Xmas gift, which is either a daily gift or one sent by a friend, with
 * its time and the sender's name, id and network.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class Gift
    {
        /// <summary>
        /// Each new Gift gets a fresh Guid. On deserialization, an "id" value in the JSON
        /// overwrites it, and a gift without one keeps the new Guid.
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; } = Guid.NewGuid();

        [JsonProperty("is_daily_gift")]
        public bool IsDailyGift { get; set; }

        [JsonProperty("gift_time")]
        public DateTime GiftTime { get; set; }

        [JsonProperty("sender_name")]
        public string SenderName { get; set; }

        [JsonProperty("sender_id")]
        public string SenderId { get; set; }

        /// <summary>
        /// Written as the enum member name, so renaming a SocialNetworkType member changes the JSON.
        /// </summary>
        [JsonProperty("sender_network")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SocialNetworkType SocialNetwork { get; set; }
    }
}
