/*
 * Two mailbox GET requests that are allowed in read-only mode and send the same date payload built
 * from their constructor's time. One targets the current client's mailbox and the other the public
 * mailbox of the given player id. Both parse a JSON object whose messages array becomes
 * MessagesResponseData.
 */
using System;
using BestHTTP;
using Newtonsoft.Json;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class AllMessagesRequest : ApiRequest<GenericResponseStatus, MessagesResponseData>
    {
        private readonly DateTime fromTime;

        public override bool IsAllowedInReadOnly => true;

        public override string Uri => $"api/mailbox/{CurrentClientId}";

        public override HTTPMethods Method => HTTPMethods.Get;

        public AllMessagesRequest(DateTime fromTime)
        {
            this.fromTime = fromTime;
        }

        protected override object GetRequestData()
        {
            return new MessagesRequestData
            {
                date = fromTime,
            };
        }
    }

    public class PublicMessagesRequest : ApiRequest<GenericResponseStatus, MessagesResponseData>
    {
        private readonly DateTime fromTime;

        public override string Uri => $"api/mailbox/public/{PlayerId}";

        public override bool IsAllowedInReadOnly => true;

        /// <summary>
        /// Settable after construction; Uri is computed from it on each read.
        /// </summary>
        public string PlayerId { get; set; }

        public override HTTPMethods Method => HTTPMethods.Get;

        public PublicMessagesRequest(DateTime fromTime, string playerId)
        {
            this.fromTime = fromTime;
            this.PlayerId = playerId;
        }

        protected override object GetRequestData()
        {
            return new MessagesRequestData
            {
                date = fromTime
            };
        }
    }
    
    
    [JsonObject]
    public class MessagesResponseData
    {
        /// <summary>
        /// If the server omits messages, the array is left null rather than empty, so callers must
        /// check it.
        /// </summary>
        [JsonProperty("messages", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Message[] messages;
    }

    public class MessagesRequestData
    {
        [JsonProperty]
        public DateTime date;
    }
}
