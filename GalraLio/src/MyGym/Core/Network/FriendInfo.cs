/*
 * Data shape for one friend entry in social JSON. Opt-in serialization means only the fields
 * marked with JsonProperty are read or written, each under the snake_case key given.
 */
using Newtonsoft.Json;

using GalraLio.MyGym.Core.SocialAPI;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FriendInfo
    {
        [JsonProperty("profile_id")] public string profileId;

        [JsonProperty("title_network")] public NetworkType network;

        [JsonProperty("id_network")] public string networkId;

        [JsonProperty("name")] public string name;

        [JsonProperty("level")] public int level;

        [JsonProperty("is_friend")] public bool isFriend;

        [JsonProperty("is_followee")] public bool isFollowee;

        [JsonProperty("need_help")] public bool needHelp;
    }
}
