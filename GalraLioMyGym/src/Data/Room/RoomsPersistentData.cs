/*
 * Persisted room data, mapping string keys to RoomData entries.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Data.Room
{
	public class RoomsPersistentData
	{
		public Dictionary<string, RoomData> roomsData;
	}
}
