/*
 * Persisted layout state of one room: current size in cells, unlock flags for its expansion
 * blocks, wall and floor ids, expand level and an expansion unlock timer that stays null until
 * set. The public constructor seeds it from room setup data, and the protected one gives Json.NET
 * an empty object to fill.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Estate;


namespace GalraLio.MyGym.Data.Room
{
	[JsonObject]
	public class RoomData
	{
		public class RoomBlock
		{
			public bool unlocked = false;
		}
		
		public RoomCoordinates currentSize;
		public RoomBlock[] blocks;
		public int wallId = 0;
		public int floorId = 0;
		public int expandLevel = 0;
		public TimerFloat expandUnlockTimer;

		//-------------------------------------------------------------------------------------------------------------
		public RoomData(IRoomSetupDataInfo roomSetupData, int initialExpandLevel)
		{
			RoomCoordinates roomSize = roomSetupData.initialSizeInCells;
			// Copies the setup size into a new value, so later changes to currentSize do not touch
			// it.
			currentSize = new RoomCoordinates(roomSize.x, roomSize.y);
			wallId = 0;
			floorId = 0;
			expandLevel = initialExpandLevel;
			expandUnlockTimer = null;

			int roomUnitBlockSize = roomSetupData.blockSize; //how many Block contains Room 
			// A setup with zero or negative blockSize gets no blocks array at all.
			if (roomUnitBlockSize > 0)
			{
				blocks = new RoomBlock[roomUnitBlockSize];
				for (int blockIdx = 0; blockIdx < blocks.Length; blockIdx++)
				{
					blocks[blockIdx] = new RoomBlock();
				}
				// The first initialExpandLevel - 1 blocks start unlocked: level 3 unlocks blocks 0
				// and 1, and level 1 or lower unlocks none.
				for (int blockIdx = 0; blockIdx < initialExpandLevel - 1; blockIdx++)
				{
					blocks[blockIdx].unlocked = true;
				}
			}
			else
			{
				blocks = null;
			}
		}

		//-------------------------------------------------------------------------------------------------------------
		[JsonConstructor]
		protected RoomData()
		{
			wallId = 0;
			floorId = 0;
			expandLevel = 0;
			expandUnlockTimer = null;
			blocks = null;
		}
	}
}
