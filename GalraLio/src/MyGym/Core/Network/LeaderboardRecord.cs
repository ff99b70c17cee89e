/*
 * One leaderboard row, serialized opt-out so every public field uses its own name. The same type
 * fills both the records list and myRecord in LeaderboardResponseData.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.SocialAPI;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptOut)]
    public class LeaderboardRecord
    {
        public int index;
        public bool isFriend;
        public bool isFollowee;
        public string name;
        public string profileId;
        /// <summary>The player's level, shown with the record.</summary>
        public int level;
        /// <summary>
        /// IgnoreAndPopulate leaves score, network and networkId out of the output when they hold
        /// their default (0 or null).
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public int score;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public NetworkType network;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public string networkId;
    }
}
