/*
 * Holds the boot record read from JSON. Only the attributed fields are mapped, and a field missing
 * from the JSON keeps its default, so maintenance stays true and serverVersion stays -1.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NetworkBootData
    {
        [JsonProperty("client_version")] public string clientVersion;

        [JsonProperty("server_version")] public int serverVersion = -1;

        [JsonProperty("data_name")] public string dataName = string.Empty;

        [JsonProperty("game_server")] public string gameServer = string.Empty;

        [JsonProperty("message")] public string maintenanceMessage = string.Empty;

        [JsonProperty("maintenance")] public bool maintenance = true;
    }
}
