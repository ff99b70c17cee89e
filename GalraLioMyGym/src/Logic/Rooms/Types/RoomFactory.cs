/*
 * Builds the Room subclass matching a setup's roomType from a table of constructor delegates. The
 * constructor registers Club, City, SportClub and JuiceBar, and Register adds or replaces an
 * entry. CreateRoom throws for any type without one.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
	public class RoomFactory : IRoomFactory
	{
		private readonly IDictionary<RoomType, Func<IRoomSetupDataInfo, RoomData, Room>> map = new Dictionary<RoomType, Func<IRoomSetupDataInfo, RoomData, Room>>();

		public RoomFactory()
		{
			Register(RoomType.Club, (info, data) => new ClubRoom(info, data));
			Register(RoomType.City, (info, data) => new CityRoom(info, data));
			Register(RoomType.SportClub, (info, data) => new SportClubRoom(info, data));
			Register(RoomType.JuiceBar, (info, data) => new JuiceBarRoom(info, data));
		}

		public Room CreateRoom(IRoomSetupDataInfo rsdi, RoomData data)
		{
			if (map.ContainsKey(rsdi.roomType))
			{
				return map[rsdi.roomType](rsdi, data);
			}
			throw new Exception($"Can not create room of type {rsdi.roomType}");
		}

		public void Register(RoomType type, Func<IRoomSetupDataInfo, RoomData, Room> construct)
		{
			map[type] = construct;
		}
	}
}
