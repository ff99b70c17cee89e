/*
 * Sends a purchase receipt as the POST body to the verify endpoint for the current client, then
 * maps the reply to a verification status.
 */
using System.Collections.Generic;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class InAppVerifyRequest : ApiRequest<PurchaseVerificationStatus>
    {
        private readonly string receipt;

        public InAppVerifyRequest(string receipt)
        {
            this.receipt = receipt;
        }

        public override string Uri => $"/api/verify/{CurrentClientId}";
        public override HTTPMethods Method => HTTPMethods.Post;

        /// <summary>
        /// 200 maps to Ok through the base, 204 means the receipt failed verification, and 404
        /// means verification could not be run.
        /// </summary>
        protected override void AddStatusHandlings(
            System.Collections.Generic.IDictionary<System.Net.HttpStatusCode, PurchaseVerificationStatus> statusHandlings)
        {
            base.AddStatusHandlings(statusHandlings);
            statusHandlings[System.Net.HttpStatusCode.NoContent] = PurchaseVerificationStatus.VerificationFailed;
            statusHandlings[System.Net.HttpStatusCode.NotFound] = PurchaseVerificationStatus.CannotPerformVerification;
        }

        /// <summary>
        /// A string, so it is sent as its UTF-8 bytes.
        /// </summary>
        protected override object GetRequestData()
        {
            return receipt;
        }
    }
}
