/*
 * Sport club room type adding nothing to the base Room behaviour.
 */
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
	public class SportClubRoom : Room
	{
		public SportClubRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
		{
		}
	}
}
