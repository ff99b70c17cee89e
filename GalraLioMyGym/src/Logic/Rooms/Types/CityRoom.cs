/*
 * City room type adding nothing to the base Room behaviour.
 */
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
	public class CityRoom : Room
	{
		public CityRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
		{
		}
	}
}
