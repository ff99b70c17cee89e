/*
 * Fetches a player's public mailbox with a GET, sending the start time in MessagesRequestData. The
 * reply is MessagesResponseData, the same as for the private mailbox.
 */
using System;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class PublicMessagesRequest : ApiRequest<GenericResponseStatus, MessagesResponseData>
    {
        private readonly DateTime fromTime;

        public PublicMessagesRequest(DateTime fromTime, string playerId)
        {
            this.fromTime = fromTime;
            PlayerId = playerId;
        }

        public override string Uri
        {
            // Uses PlayerId rather than CurrentClientId. PlayerId is settable, so changing it
            // after construction changes the path.
            get { return string.Format("api/mailbox/public/{0}",PlayerId); }
        }
        
        public string PlayerId { get; set; }

        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Get; } }

        protected override object GetRequestData()
        {
            var data = new MessagesRequestData();
            data.date = fromTime;
            return data;
        }
    }


}
