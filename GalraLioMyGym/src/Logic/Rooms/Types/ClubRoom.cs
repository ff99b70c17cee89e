/*
 * Club room. It applies floor and wall paint changes and requests a save for this frame. It lays
 * out four starting blocks in a 2×2 grid. It admits or auto-fills visitors by comparing the number
 * of active visitor quests with the club's style capacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
	public class ClubRoom : Room
	{
		[Inject]
		public SaveRequested SaveRequested { get; set; }

		[Inject]
		public LogicQuests LogicQuests { get; set; }

		public ClubRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
		{
		}

		public override void CommitFloorChanges(List<FloorPaintStep> changes)
		{
			PaintFloors(changes);

			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		public override void CommitWallChanges(List<WallPaintStep> changes)
		{
			foreach (var change in changes)
			{
				// A change whose block coordinates match no block is skipped.
				var block = Blocks.FirstOrDefault(roomBlock => roomBlock.Coordinates == change.Sector.Id.RoomBlock);
				block?.PaintWall(change.Sector, change.To.Id);
			}

			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		protected override void OnDataInitialized()
		{
			// Each starting block spans FloorTilesCount tiles on both axes.
			var initialBlockSize = RoomCoordinates.One * SetupData.FloorTilesCount;
			Blocks.Add(new RoomBlock(new RoomCoordinates(0, 0), initialBlockSize));
			Blocks.Add(new RoomBlock(new RoomCoordinates(0, 1), initialBlockSize));
			Blocks.Add(new RoomBlock(new RoomCoordinates(1, 0), initialBlockSize));
			Blocks.Add(new RoomBlock(new RoomCoordinates(1, 1), initialBlockSize));
		}

		public override bool NeedsPersonAutoFillUp()
		{
			var rsdi = SetupData;

			// Limit 3, capacity 5 and 2 quests give 2 < 3, so auto-fill continues; a limit of 0
			// disables it.
			return rsdi.autoFillUpRoomLimit > 0 && LogicQuests.visitorQuests.Quests.Count <
			       Math.Min(rsdi.autoFillUpRoomLimit, RoomManager.RoomCapacity.GetStyleCapacity(RoomType.Club));
		}

		public override bool NeedsPerson()
		{
			return LogicQuests.visitorQuests.Quests.Count <
			       RoomManager.RoomCapacity.GetStyleCapacity(RoomType.Club);
		}

		public override void Spawn(Person.EntranceMode mode)
		{
			PersonManager.CreateVisitor(RoomType.Club, mode);
		}
	}
}
