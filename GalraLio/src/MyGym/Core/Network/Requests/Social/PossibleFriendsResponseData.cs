/*
 * Friend suggestions response. The C# fields records and myRecord hold the JSON keys suggestions
 * and expires_in. secondsTillExpire gives the remaining lifetime as a float.
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    [JsonObject(MemberSerialization.OptOut)]
    public class PossibleFriendsResponseData
    {
        [JsonProperty("suggestions", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public FriendInfo[] records;

        [JsonProperty("expires_in", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public DateTime myRecord;

        [JsonProperty("seconds_till_expire", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public float secondsTillExpire;
    }
}
