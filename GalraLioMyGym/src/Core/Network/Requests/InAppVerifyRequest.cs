/*
 * Posts a purchase receipt as the raw string payload, for verification under the current client
 * id. HTTP 204 is reported as a failed verification and 404 as a verification the server could not
 * perform.
 */
using System.Net;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class InAppVerifyRequest : ApiRequest<PurchaseVerificationStatus>
    {
        private readonly string receipt;

        public override string Uri => $"/api/verify/{CurrentClientId}";

        public override HTTPMethods Method => HTTPMethods.Post;

        protected override void AddStatusHandlings(
            System.Collections.Generic.IDictionary<HttpStatusCode, PurchaseVerificationStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[HttpStatusCode.NoContent] = PurchaseVerificationStatus.VerificationFailed;
            statusHandlings[HttpStatusCode.NotFound] = PurchaseVerificationStatus.CannotPerformVerification;
        }

        protected override object GetRequestData()
        {
            return receipt;
        }

        public InAppVerifyRequest(string receipt)
        {
            this.receipt = receipt;
        }
    }
}
