/*
 * How another player relates to this one, with Stranger as the zero default.
 */
namespace GalraLio.MyGym.Core.Network.Friends
{
	public enum PlayerType
	{
		Stranger,
		Friend,
		Followee,
	}
}
