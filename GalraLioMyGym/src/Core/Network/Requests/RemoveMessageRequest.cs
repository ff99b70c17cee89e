/*
 * Posts removal of one mailbox message, identified in the path by the current client id and the
 * mail id, and expects only a status back.
 */
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class RemoveMessageRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string mailId;
        public override string Uri => $"api/mailbox/{CurrentClientId}/{mailId}/remove";

        public override HTTPMethods Method => HTTPMethods.Post;


        public RemoveMessageRequest(string mailId)
        {
            this.mailId = mailId;
        }
    }
}
