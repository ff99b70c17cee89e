/*
 * Sends a bodyless POST asking for help with equipment eid for the current client. GetRequestData
 * returns null here, so Execute sets Content-Length to 0.
 */
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class AksForHelpRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly int eid;

        public override string Uri => $"api/help/{CurrentClientId}/request/equip/{eid}";
        public override HTTPMethods Method => HTTPMethods.Post;

        public AksForHelpRequest(int eid)
        {
            this.eid = eid;
        }
    }
}
