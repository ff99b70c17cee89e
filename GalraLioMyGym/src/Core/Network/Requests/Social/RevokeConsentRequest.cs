/*
 * Sends a bodyless POST revoking the current client's consent. Only 200 maps to Ok.
 */
namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class RevokeConsentRequest : ApiRequest<GenericResponseStatus>
    {
        public override string Uri => $"/api/profile/revoke/{CurrentClientId}";

        public override BestHTTP.HTTPMethods Method => BestHTTP.HTTPMethods.Post;
    }
}
