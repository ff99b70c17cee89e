/*
 * Computes a room's style points and the visitor capacity they grant. Points are the style of the
 * room's decor and door equipment flagged affectsStyle, plus the addStyle of each expansion level
 * below the current one. The styleCapacity table turns points into a style level, and
 * capacityLevels turns that level into capacity. GetStyleCapacity chains both except at player
 * levels 1 and 2. The table scans stop at the first row past the value, so they rely on rows
 * sorted ascending.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.Logic.Rooms
{
	public class RoomCapacity
	{
		private readonly IRoomManager roomManager;

		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }

		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		public RoomCapacity(IRoomManager roomManager)
		{
			this.roomManager = roomManager;
		}

		public int GetTotalStylePoints(RoomType roomType, int expandLevel = -1)
		{
			var stylePoints = 0;

			foreach (var item in EquipmentManager.Equipments)
			{
				var equipment = item.Value;
				if (equipment.roomName == roomType)
				{
					var itemType = equipment.estateType.itemType;
					if (itemType == EstateType.Subtype.Decor || itemType == EstateType.Subtype.Door)
					{
						if (equipment.affectsStyle)
						{
							stylePoints += equipment.estateType.style;
						}
					}
				}
			}

			var room = roomManager.Get(roomType);
			if (room.Exists)
			{
				// A positive expandLevel replaces the room's own; with level 2 the rows for levels
				// 0 and 1 are added. A room whose Exists is false adds equipment only.
				var targetLevel = expandLevel > 0 ? expandLevel : room.ExpandLevel;

				for (var i = 0; i < targetLevel; i++)
				{
					stylePoints += GetStyleAtExpandLevel(roomType, i);
				}
			}

			return stylePoints;
		}

		private int GetStyleAtExpandLevel(RoomType roomName, int expandLevel)
		{
			var table = DataTables.instance.expand;
			if (table.TryGetValue(RoomExpandInfo.CreateKey(expandLevel, roomName.ToString()), out var item))
			{
				return item.addStyle;
			}

			return 0;
		}

		public int GetStylePointsNextExpandLevel(RoomType roomName)
		{
			var room = roomManager.Get(roomName);
			if (room.Exists)
			{
				// Levels below ExpandLevel are already counted, so the row at ExpandLevel is the
				// next expansion's gain.
				return GetStyleAtExpandLevel(roomName, room.ExpandLevel);
			}

			return 0;
		}

		public int GetTotalExpandStylePoints(RoomType roomName)
		{
			var room = roomManager.Get(roomName);
			if (room.Exists)
			{
				var result = 0;
				for (var i = 0; i < room.ExpandLevel; i++)
				{
					result += GetStyleAtExpandLevel(roomName, i);
				}
				return result;
			}

			return 0;
		}

		/// <summary>
		/// Returns points above the highest threshold reached: thresholds 0, 10, 25 and 18 points
		/// give 18 - 10 = 8.
		/// </summary>
		public int GetNormalStylePoints(RoomType roomName, int overloadStylePoints = -1)
		{
			var stylePoints = overloadStylePoints < 0 ? GetTotalStylePoints(roomName) : overloadStylePoints;
			var data = DataTables.instance.styleCapacity;
			var result = 0;

			foreach (var item in data)
			{
				if (stylePoints < item.stylePoints)
				{
					break;
				}
				result = item.stylePoints;
			}

			return stylePoints - result;
		}

		/// <summary>
		/// Returns the current band width: 18 points give 25 - 10 = 15. At or past the last
		/// threshold both values equal it, giving 0.
		/// </summary>
		public int GetNormalStylePointsMax(RoomType roomName, int overloadStylePoints = -1)
		{
			var stylePoints = overloadStylePoints < 0 ? GetTotalStylePoints(roomName) : overloadStylePoints;
			var result = 0;
			var nextResult = 0;
			var data = DataTables.instance.styleCapacity;

			foreach (var item in data)
			{
				nextResult = item.stylePoints;
				if (stylePoints < item.stylePoints)
				{
					break;
				}
				result = item.stylePoints;
			}

			return nextResult - result;
		}

		public bool IsMaxStyleLevel(RoomType roomName, int overloadStylePoints = -1)
		{
			var stylePoints = overloadStylePoints < 0 ? GetTotalStylePoints(roomName) : overloadStylePoints;
			var data = DataTables.instance.styleCapacity;
			// Equal to the last threshold is not max; an empty table makes Last throw.
			return data.Last().stylePoints < stylePoints;
		}

		public int GetStyleCapacity(RoomType roomName)
		{
			var room = roomManager.Get(roomName);
			if (!room.Exists)
			{
				return 0;
			}

			// Player levels 1 and 2 get fixed capacities regardless of style points.
			if (PlayerProfile.level == 1)
			{
				return 1;
			}

			if (PlayerProfile.level == 2)
			{
				return 2;
			}

			var stylePoints = GetTotalStylePoints(roomName);
			var styleLevel = GetStyleLevel(stylePoints);
			return GetCapacityByStyleLevel(styleLevel);
		}

		public int GetStyleLevelForNextVisitor(int curStylePoints)
		{
			var styleLevel = GetStyleLevel(curStylePoints);
			var curCapacity = GetCapacityByStyleLevel(styleLevel);
			foreach (var item in DataTables.instance.capacityLevels)
			{
				// First row above the current level that raises capacity; 0 when none does.
				if (item.level > styleLevel && item.capacity > curCapacity) return item.level;
			}
			return 0;
		}

		/// <summary>
		/// Returns the level of the first row whose threshold exceeds the points, else the last
		/// row's level. Levels 1, 2, 3 at 0, 10, 25 give 3 for 18 points and 2 for 9; an empty
		/// table gives 0.
		/// </summary>
		public int GetStyleLevel(int stylePoints)
		{
			var result = 0;
			var data = DataTables.instance.styleCapacity;
			foreach (var item in data)
			{
				result = item.level;
				if (item.stylePoints > stylePoints)
				{
					break;
				}
			}

			return result;
		}

		public int GetCapacityByStyleLevel(int level)
		{
			// Capacity of the last row whose level is at most the given one; below the first row
			// this is 0.
			var result = 0;
			var data = DataTables.instance.capacityLevels;
			foreach (var item in data)
			{
				if (level < item.level)
				{
					break;
				}
				result = item.capacity;
			}

			return result;
		}

		public int GetFirstExpandLevel(RoomType roomName)
		{
			var firstExpand = DataTables.instance.expand;
			if (firstExpand != null)
			{
				// Player level that unlocks expansion 1; a missing table or row gives 0.
				if (firstExpand.TryGetValue(RoomExpandInfo.CreateKey(1, roomName.ToString()), out var result))
				{
					return result.unlockLevel;
				}
			}
			return 0;
		}
	}
}
