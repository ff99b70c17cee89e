/*
 * Asks the server for help with one piece of equipment by POSTing to a help path built from the
 * current client id and the eid value, with no body.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Network.Requests
{
	public class AksForHelpRequest : ApiRequest<GenericResponseStatus>
	{
		readonly int eid;

		public override string Uri { get { return string.Format ("api/help/{0}/request/equip/{1}", CurrentClientId, eid); } }
		public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Post; } }

		public AksForHelpRequest(int eid)
		{
			this.eid = eid;
		}
	}
}
