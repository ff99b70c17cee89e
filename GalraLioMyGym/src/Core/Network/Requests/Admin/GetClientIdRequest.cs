/*
 * Sends a POST to api/admin/getcid whose body holds the pid and key given to the constructor, and
 * expects a response carrying a string cid. The flag overrides mark the request as needing a boot
 * request, not needing login, and allowed in read-only mode.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Core.Network.Requests.Admin
{
    public class GetClientIdRequest : ApiRequest<GenericResponseStatus, GetClientIdResponseData>
    {
        private readonly string pid;
        private readonly string key;

        public override string Uri => "api/admin/getcid";

        public override HTTPMethods Method => HTTPMethods.Post;

        public override bool NeedBootRequest => true;

        public override bool NeedLogin => false;

        public override bool IsAllowedInReadOnly => true;

        public GetClientIdRequest(string pid, string key)
        {
            this.pid = pid;
            this.key = key;
        }

        /// <summary>
        /// The data object is neither a string, a primitive nor a byte array, so EncodeContentData
        /// sends it as JSON.
        /// </summary>
        protected override object GetRequestData() => new GetClientIdRequestData
        {
            key = key,
            pid = pid
        };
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
