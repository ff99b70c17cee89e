/*
 * Defines a POST request to the admin client-id endpoint that sends a pid and key and expects a
 * cid in return. It needs the boot request first but no login, and it is allowed in read-only
 * mode.
 */
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Admin
{
    public class GetClientIdRequest : ApiRequest<GenericResponseStatus, GetClientIdResponseData>
    {
        private readonly string pid;
        private readonly string key;

        public GetClientIdRequest(string pid, string key)
        {
            this.pid = pid;
            this.key = key;
        }

        public override string Uri => "api/admin/getcid";
        public override HTTPMethods Method => HTTPMethods.Post;
        public override bool NeedBootRequest => true;
        public override bool NeedLogin => false;
        public override bool IsAllowedInReadOnly => true;

        /// <summary>
        /// The request body is built from the values passed to the constructor.
        /// </summary>
        protected override object GetRequestData()
        {
            return new GetClientIdRequestData()
            {
                key = key,
                pid = pid
            };
        }
    }

    public class GetClientIdResponseData
    {
        public string cid;
    }

    public class GetClientIdRequestData
    {
        public string pid;
        public string key;
    }
}
