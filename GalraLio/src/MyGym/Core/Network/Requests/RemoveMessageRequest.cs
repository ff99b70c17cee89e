/*
 * Removes one mailbox message by POSTing to a path made of the current client id and the mail id,
 * with no body.
 */
namespace GalraLio.MyGym.Core.Network.Requests
{
    public class RemoveMessageRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string mailId;

        public RemoveMessageRequest(string mailId)
        {
            this.mailId = mailId;
        }

        public override string Uri { get { return string.Format("api/mailbox/{0}/{1}/remove", CurrentClientId, mailId); } }
        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Post; } }
    }
}
