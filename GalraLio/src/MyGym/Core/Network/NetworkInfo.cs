/*
 * Opt-in JSON shape for a linked social network account: its network type, the id on that network,
 * the name and the email.
 */
using Newtonsoft.Json;

using GalraLio.MyGym.Core.SocialAPI;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NetworkInfo
    {
        [JsonProperty("title_network")] public NetworkType network;

        [JsonProperty("id_network")] public string networkId;

        [JsonProperty("name")] public string name;

        [JsonProperty("email")] public string email;
    }
}
