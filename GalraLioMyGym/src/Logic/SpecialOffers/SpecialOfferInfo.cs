/*
 * Offer definition read from JSON. After deserialization the single and list forms of in-app ids
 * and contents are merged, so readers only need InAppIds and Contents, and the single fields end
 * up null. Empty builds the same normalized shape without any JSON.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Common.Triggers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOfferInfo : ISpecialOfferInfo
    {
        #region Json Properties

        /** Id used to identify the offer */
        [JsonProperty("id")] public string Id { get; private set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("type")] public OfferType Type { get; private set; }

        /** Id used to identify localisationHeader */
        [JsonProperty("localisationHeaderKey")]
        public string LocalisationHeaderKey { get; private set; }

        [JsonProperty("view")] public string ViewId { get; private set; }
        [JsonProperty("priority")] public int Priority { get; private set; }

        /** old id that used to access the actual in-app to get the localized price string */
        [JsonProperty("oldPriceId")] public string OldPriceId { get; private set; }

        [JsonProperty("conditions")] public List<Trigger> Conditions { get; private set; }
        [JsonProperty("content")] public SpecialOfferContent Content { get; private set; }
        [JsonProperty("inapps")] public string[] InAppIds { get; private set; }
        /// <summary>
        /// Single form of InAppIds; PostProcess moves it into the array and sets it to null.
        /// </summary>
        [JsonProperty("inapp")] public string InAppId { get; private set; }

        [JsonProperty("limit")] public TimeTrigger Limit { get; private set; }

        /// <summary>
        /// DefaultValueHandling.Ignore leaves Placement out of written JSON while it is null.
        /// </summary>
        [JsonProperty("placement", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Placement { get; private set; }
        
        [JsonProperty("minVersion")] public string MinVersion { get; private set; }
        [JsonProperty("maxVersion")] public string MaxVersion { get; private set; }
        
        [JsonProperty("contents")] public SpecialOfferContent[] Contents { get; set; }

        #endregion

        /// <summary>
        /// Defaults keep Limit and Conditions non-null when the JSON omits them.
        /// </summary>
        public SpecialOfferInfo()
        {
            Limit = new TimeTrigger();
            Conditions = new List<Trigger>();
        }

        /// <summary>
        /// Json.NET calls this after filling the properties, so the constructor defaults are
        /// already replaced by any values the JSON gave.
        /// </summary>
        [OnDeserialized]
        public void PostProcess(StreamingContext context)
        {
            PostProcess();
        }

        private void PostProcess()
        {
            var inAppId = InAppId;
            var inAppIds = InAppIds;
            MoveOneToMany(ref inAppId, ref inAppIds);
            InAppId = inAppId;
            InAppIds = inAppIds;

            // With neither content field given, the offer holds one empty content.
            var content = Content ?? (Contents == null ? new SpecialOfferContent() : null);
            var contents = Contents;
            MoveOneToMany(ref content, ref contents);
            Content = content;
            Contents = contents;}

        /// <summary>
        /// Folds a single value into the array and clears the single. Examples: one "x" with many
        /// null gives ["x"]; one "x" with many ["y", "x"] gives ["y", "x"] because Union drops
        /// duplicates; both null gives an empty array.
        /// </summary>
        private void MoveOneToMany<T>(ref T one, ref T[] many)
        {
            if (one == null)
            {
                if (many == null)
                {
                    many = new T[0];
                }
            }
            else
            {
                if (many == null)
                {
                    many = new[] { one };
                }
                else
                {
                    // The single value is appended after the array's items.
                    many = many.Union(new[] { one }).ToArray();
                }

                one = default(T);
            }
        }

        /// <summary>
        /// Each read builds a new instance: no in-app ids, one empty content, no conditions and a
        /// default limit.
        /// </summary>
        public static SpecialOfferInfo Empty
        {
            get
            {
                var empty = new SpecialOfferInfo();
                empty.PostProcess();
                return empty;
            }
        }
    }
}
