/*
 * Describes a special offer as read from JSON: id, type, view id, priority, rewarded content,
 * activation conditions, time limit, build version bounds and in-app product id. It also defines a
 * content type holding coin, buck and resource amounts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Common.Triggers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOfferInfo
    {
        /// <summary>
        /// Content, Limit and Conditions get defaults so they are non-null when the JSON omits
        /// them. Resources has no default and stays null unless given.
        /// </summary>
        public SpecialOfferInfo()
        {
            Content = new SpecialOfferContent();
            Limit = new TimeTrigger();
            Conditions = new List<Trigger>();
        }
        
        [JsonProperty("id")]
        public string Id { get; private set; }
        
        /// <summary>
        /// Written and read as the enum name rather than its number.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OfferType Type { get; private set; }
        
        [JsonProperty("view")]
        public string ViewId { get; private set; }
        
        [JsonProperty("priority")]
        public int Priority { get; private set; }
     
        [JsonProperty("content")]
        public SpecialOfferContent Content { get; private set; }

        [JsonProperty("conditions")]
        public List<Trigger> Conditions { get; private set; }
        
        [JsonProperty("limit")]
        public TimeTrigger Limit { get; private set; }
        
        /// <summary>
        /// Both version strings are parsed with System.Version by SpecialOffer, and a null value
        /// means no lower or upper bound.
        /// </summary>
        [JsonProperty("minVersion")]
        public string MinVersion { get; private set; }
        
        [JsonProperty("maxVersion")]
        public string MaxVersion { get; private set; }
        
        [JsonProperty("inapp")]
        public string InAppId { get; private set; }
    }

    public class SpecialOfferContent
    {
        [JsonProperty("coins")]
        public int Coins { get; set; }
        
        [JsonProperty("bucks")]
        public int Bucks { get; set; }
        
        [JsonProperty("resources")]
        public IDictionary<ResourceType, int> Resources { get; set; }
    }
}
