/*
 * Read-only facade over the game core that turns manager state into single numbers and flags,
 * queried by rank achievement tasks to measure progress. Each method reads one manager of the
 * GameCoreBase passed to the constructor on every call, with no caching.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Room;

using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core
{
	public class GameInfo
	{
		private GameCoreBase gameCore;

		public GameInfo(GameCoreBase gameCore)
		{
			this.gameCore = gameCore;
		}

		public int GetEquipCount(int id, EstateType.Subtype type = EstateType.Subtype.Training)
		{
			// An id of -1 skips the estate type table check and goes to the equipment manager as
			// is.
			if(id == -1)
			{
				return gameCore.equipmentManager.GetEquipmentsCount(id, type);
			}

			var estateSubTypes = DataTables.instance.estateTypes;
			if( estateSubTypes.ContainsKey(id) )
			{
				// For the Sport subtype locked equipment is subtracted: 5 matching items with 2
				// locked returns 3.
				if(type == EstateType.Subtype.Sport) // calculate has exercise and locked in this tab
				{
					var all = gameCore.equipmentManager.GetEquipmentsCount(id, type);
					var locked = gameCore.equipmentManager.GetEquipmentsCount(id, type, null, null, EquipmentState.Locked);

					return all - locked;
				}

				return gameCore.equipmentManager.GetEquipmentsCount(id, type);
			}

			// Ids absent from the estate type table count as 0.
			return 0;
		}

		public int GetRoomExpandStage(RoomType room)
		{
			var roomName = gameCore.roomManager.GetRoomNameOfType(room);
			return gameCore.roomManager.GetRoomExpandStage(roomName);
		}

		public int GetRoomStyle()
		{
			var roomCapasity = gameCore.roomManager.roomCapacity;
			var roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.Club);
			var styleLevel = roomCapasity.GetStyleLevel(roomCapasity.GetTotalStylePoints(roomName));

			return styleLevel;
		}

		public int GetPlayerLevel()
		{
			return gameCore.playerProfile.level;
		}

		public int GetDailyBonusDay()
		{
			var quest = gameCore.quests.dailyBonusNew;

			// Players below the daily bonus level get 0; otherwise the current day is reported,
			// plus one once the user has accepted the quest, so day 3 accepted returns 4.
			if(quest.IsAvailableByLevel())
			{
				if(quest.accepedByUser)
					return (quest.currentDay) + 1; // show RED
				else
					return (quest.currentDay); // not yet show as RED
			}

			return 0;
		}

		public int GetStorageCapacity()
		{
			return gameCore.playerProfile.storage.capacity;
		}

		public int GetSportsmenCapacity()
		{
			return gameCore.sportsmen.GetSportsmenCapacity();
		}

		public bool GetTreeAvailability(int idx)
		{
			return gameCore.juiceBar.IsTreeAvailable(idx);
		}
	}
}
