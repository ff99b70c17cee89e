/*
 * Supplies the style window with club figures read from the game core: the club room's name and
 * capacity data, its size in cells from the injected room manager, its expand style points, and
 * the count and summed style of idle decor equipment. Each value is computed fresh on every call,
 * and nothing is cached between calls.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.Logic.Facades
{
	public class StyleWindowLogic : LogicComponent<StyleWindowPresenter, StyleWindowLogic>
	{
		[Inject]
		public ILogicRoomManager LogicRoomManager { get; set; }

		public string GetClubRoomName()
		{
			return gameCore.roomManager.GetRoomNameOfType(RoomType.Club);
		}

		public Rooms.RoomCapacity GetRoomCapacity()
		{
			return gameCore.roomManager.roomCapacity;
		}

		public int GetClubSize()
		{
			ILogicRoomManager logicRoomManager = LogicRoomManager;
			return logicRoomManager.GetRoomSizeInCells(GetClubRoomName());
		}

		public int GetGymSizeStylePoints()
		{
			return GetRoomCapacity().GetTotalExpandStylePoints(GetClubRoomName());
		}

		public int GetDecorsCount()
		{
			// Only decor in the idle state is counted, so decor in any other state adds nothing to
			// the window.
			return gameCore.equipmentManager.equipment.Count(i => i.Value.estateType.itemType == EstateType.Subtype.Decor && i.Value.state == EquipmentState.Idle);
		}

		public int GetDecorsStyle()
		{
			// Uses the same filter as GetDecorsCount, so the count and the summed style describe
			// the same items; with no matching decor the sum is 0.
			return gameCore.equipmentManager.equipment.Where(i => i.Value.estateType.itemType == EstateType.Subtype.Decor && i.Value.state == EquipmentState.Idle).Sum(i => i.Value.estateType.style);
		}
	}
}
