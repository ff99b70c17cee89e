/*
 * Posts the packed save, together with the client's UTC time, to the profile endpoint without
 * needing a login first. HTTP 404 and 409 are reported as NotFound and Conflict. A success yields
 * the time the profile was saved.
 */
using System.Net;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class PostProfileRequest : ApiRequest<SendProfileDataStatus, ProfileApiPostResponseData>
    {
        private readonly string packedSave;

        public override bool NeedLogin => false;

        public override string Uri => $"/api/profile/{CurrentClientId}";

        public override HTTPMethods Method => HTTPMethods.Post;

        protected override void AddStatusHandlings(
            System.Collections.Generic.IDictionary<HttpStatusCode, SendProfileDataStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.NotFound] = SendProfileDataStatus.NotFound;
            statusHandlings[HttpStatusCode.Conflict] = SendProfileDataStatus.Conflict;
        }

        public PostProfileRequest(string packedSave)
        {
            this.packedSave = packedSave;
        }

        /// <summary>
        /// A new payload object is built on each call, so each call stamps a fresh client time.
        /// </summary>
        protected override object GetRequestData()
        {
            return new ProfileApiPostRequestData(packedSave);
        }
    }
}
