using System;
using GalraLio.MyGym.Core.Offers;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Offers
{
    /// <summary>
    /// One reward received from an offers platform, kept so that the same transaction is never
    /// credited twice: the platform, when it came, whether it was checked, and the content itself.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OfferContentData
    {
        public enum State
        {
            Unverified,
            Verified,
            Rejected,
        }

        [JsonProperty] public string platform;
        [JsonProperty] public DateTime receivedTime;
        [JsonProperty] public State state;
        [JsonProperty] public Content content;

        public OfferContentData(string platform, DateTime receivedTime, State state, Content content)
        {
            this.platform = platform;
            this.receivedTime = receivedTime;
            this.state = state;
            this.content = content;
        }

        [JsonConstructor]
        protected OfferContentData()
        {
        }
    }
}
