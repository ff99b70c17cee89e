using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    public class JuiceCafeRoom : Room
    {
        public JuiceCafeRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
        {
        }

        protected override void OnDataInitialized()
        {
            // Each block is offset by the floor tile count on both axes, so with 4 tiles per side
            // the block at (1, 1) starts at (4, 4).
            var blockShift = RoomCoordinates.One * SetupData.FloorTilesCount;

            // The four blocks form a two by two square in a fixed order: (0,0), (0,1), (1,0),
            // (1,1).
            Blocks.Add(new RoomBlock(new RoomCoordinates(0, 0), blockShift));
            Blocks.Add(new RoomBlock(new RoomCoordinates(0, 1), blockShift));
            Blocks.Add(new RoomBlock(new RoomCoordinates(1, 0), blockShift));
            Blocks.Add(new RoomBlock(new RoomCoordinates(1, 1), blockShift));
        }
    }
}
