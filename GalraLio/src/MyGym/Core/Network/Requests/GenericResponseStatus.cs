/*
 * Ok and Error start at 1, so a default zero value matches neither.
 */
namespace GalraLio.MyGym.Core.Network.Requests
{
	public enum GenericResponseStatus
	{
		Ok = 1,
		Error = 2,
	}
}
