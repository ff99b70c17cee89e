/*
 * Posts help for fixing one piece of equipment owned by a friend. Both ids travel in the path, and
 * only a status comes back, with no parsed result.
 */
using BestHTTP;
using GalraLio.MyGym.Core.Network.Requests;

namespace GalraLio.MyGym.Core.Network.Requests
{
    public class HelpFixEquipmentRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string friendId;
        private readonly int equipId;

        public override string Uri => $"api/help/{CurrentClientId}/{friendId}/provide/equip/{equipId}";

        public override HTTPMethods Method => HTTPMethods.Post;

        public HelpFixEquipmentRequest(string friendId, int equipId)
        {
            this.friendId = friendId;
            this.equipId = equipId;
        }
    }
}
