/*
 * Holds the save string read from the response's conflicted_profile field.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class PostFriendsResponseData
    {
        [JsonProperty("conflicted_profile")] public string ConflictedSave { get; set; }
    }
}
