/*
 * Like state of an item: the like count and whether the caller has liked it.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class LikesResponseData
    {
        [JsonProperty("likes", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public int Likes;
        [JsonProperty("liked", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public bool Liked;
    }
}
