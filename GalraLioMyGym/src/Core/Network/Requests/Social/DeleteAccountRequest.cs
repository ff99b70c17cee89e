/*
 * Sends a bodyless POST to delete the current client's profile. Only a 200 reply maps to Ok, and
 * other codes end as failures.
 */
using GalraLio.MyGym.Core.Network.Requests;
using BestHTTP;

namespace GalraLio.MyGym.Core.Network.Requests.Social
{
    public class DeleteAccountRequest : ApiRequest<GenericResponseStatus>
    {
        public override string Uri => $"/api/profile/delete/{CurrentClientId}";
        public override HTTPMethods Method => HTTPMethods.Post;
    }
}
