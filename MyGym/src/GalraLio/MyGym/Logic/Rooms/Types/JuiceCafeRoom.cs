/*
 * Defines a room built as a two-by-two grid of blocks that all share one shift:
 * RoomCoordinates.One scaled by the setup's floor tile count. When floor paint changes are
 * committed, it paints them and then asks for a save on the same frame. The save signal comes by
 * injection, so it must be set before CommitFloorChanges runs.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    public class JuiceCafeRoom : Room
    {
        [Inject]
        public SaveRequested SaveRequested { get; set; }

        public JuiceCafeRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
        {
        }

        protected override void OnDataInitialized()
        {
            // With a floor tile count of 6 this is One times 6, and the same value goes to all
            // four blocks.
            var blockShift = RoomCoordinates.One * SetupData.FloorTilesCount;

            Blocks.Add(new RoomBlock(new RoomCoordinates(0, 0), blockShift));
            Blocks.Add(new RoomBlock(new RoomCoordinates(0, 1), blockShift));
            Blocks.Add(new RoomBlock(new RoomCoordinates(1, 0), blockShift));
            Blocks.Add(new RoomBlock(new RoomCoordinates(1, 1), blockShift));
        }

        public override void CommitFloorChanges(List<FloorPaintStep> changes)
        {
            PaintFloors(changes);
            // The save is requested only after painting, so it captures the painted floors.
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
    }
}
