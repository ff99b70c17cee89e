/*
 * Room whose Exists is false: sizes are zero, levels are -1, cost and skippable are null, and
 * expand and unlock requests are refused. RoomCapacity checks Exists before reading the expand
 * level.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
	public class NullRoom : Room
	{
		public override int SizeInCells => 0;

		public override int GetSizeInCellsAtExpandLevel(int expandLevel) => 0;

		public override RoomCoordinates CurrentSize => RoomCoordinates.Zero;

		public override bool TryExpandRequest(int coordinates) => false;

		public override int GetNextExpandLevel() => -1;

		public override int GetExpandUnlockLevel(int expandStage) => -1;

		public override Cost GetExpandCost() => null;

		public override int ExpandLevel => -1;

		public override bool TryUnlockRequest() => false;

		public override ISkippable Skippable => null;

		public override bool Exists => false;
	}
}
