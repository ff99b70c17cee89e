/*
 * Response body holding an array of Message objects under the messages key.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Core.Network.Requests
{
    [JsonObject(MemberSerialization.OptOut)]
    public class MessagesResponseData
    {
        [JsonProperty("messages", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)] public Message[] messages;
    }
}
