/*
 * Tells the server that the current client helps a friend fix one piece of equipment, by POSTing
 * to a path made of both ids and the equipment id, with no body.
 */
namespace GalraLio.MyGym.Core.Network.Requests
{
    public class HelpFixEquipmentRequest : ApiRequest<GenericResponseStatus>
    {
        private readonly string friendId;
        private readonly int equipId;

        public HelpFixEquipmentRequest(string friendId, int equipId)
        {
            this.friendId = friendId;
            this.equipId = equipId;
        }

        public override string Uri { get { return string.Format("api/help/{0}/{1}/provide/equip/{2}", CurrentClientId, friendId, equipId); } }
        public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Post; } }
    }
}
