/*
 * A three-valued gender, with Undefined as the zero default.
 */
namespace GalraLio.MyGym.Core.Network.Friends
{
	public enum Gender
	{
		Undefined,
		Male,
		Female
	}
}
