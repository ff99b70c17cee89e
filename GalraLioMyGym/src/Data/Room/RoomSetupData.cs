using System;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Data.Room
{
    /// <summary>How a room grows when it is expanded.</summary>
    public enum RoomExpandMode
    {
        /// <summary>The size grows by expandStep cells along one side, then the other.</summary>
        Linear,
        /// <summary>Like Linear, with the new part built beside the old one.</summary>
        SideBySide,
        /// <summary>Blocks of FloorTilesCount × FloorTilesCount tiles are unlocked one by one on a grid.</summary>
        BlockGrid,
    }

    /// <summary>The fixed setup of a room, as designed in its scene.</summary>
    public interface IRoomSetupDataInfo
    {
        string name { get; }
        RoomType roomType { get; }
        RoomExpandMode roomExpandMode { get; }

        RoomCoordinates initialSizeInCells { get; }
        RoomCoordinates maxSizeInCells { get; }
        RoomCoordinates maxSizeInBlocks { get; }
        /// <summary>Cells along the side of one block.</summary>
        int blockSize { get; }
        /// <summary>Floor tiles along the side of one block.</summary>
        int FloorTilesCount { get; }
        /// <summary>Cells added by one linear expand.</summary>
        int expandStep { get; }

        /// <summary>Visitors the room fills itself up with, and how many may wait in its queue.</summary>
        int autoFillUpRoomLimit { get; }
        int autoFillUpQueueLimit { get; }
        /// <summary>Visitors in the first this-many queue places run to them; the others walk.</summary>
        int queueRunThreshold { get; }
        float queueSpawnChancePerFreeSlotPerMinute { get; }
        /// <summary>Seconds before the queue starts after the game starts.</summary>
        float delayQueueStart { get; }
        bool noSpawnWhenTutorialRunning { get; }
        /// <summary>Player level from which the spawn rate follows the free places.</summary>
        int adaptiveSpawnRateStartLevel { get; }
    }

    /// <summary>A room's setup as edited in the inspector of its RoomConductor.</summary>
    [Serializable]
    public class RoomSetupData : IRoomSetupDataInfo
    {
        [SerializeField] string roomName = string.Empty;
        [SerializeField] RoomType type = RoomType.Club;
        [SerializeField] RoomExpandMode expandMode = RoomExpandMode.BlockGrid;
        [SerializeField] RoomCoordinates initialSize = new RoomCoordinates(16, 16);
        [SerializeField] RoomCoordinates maxSize = new RoomCoordinates(32, 32);
        [SerializeField] RoomCoordinates maxBlocks = new RoomCoordinates(4, 4);
        [SerializeField] int cellsPerBlock = 8;
        [SerializeField] int floorTilesPerBlock = 8;
        [SerializeField] int step = 1;
        [SerializeField] int roomLimit;
        [SerializeField] int queueLimit;
        [SerializeField] int queueRunPlaces;
        [SerializeField] float queueSpawnChance;
        [SerializeField] float queueStartDelay;
        [SerializeField] bool noSpawnInTutorial;
        [SerializeField] int adaptiveSpawnLevel;

        public string name => string.IsNullOrEmpty(roomName) ? type.ToString() : roomName;
        public RoomType roomType => type;
        public RoomExpandMode roomExpandMode => expandMode;
        public RoomCoordinates initialSizeInCells => initialSize;
        public RoomCoordinates maxSizeInCells => maxSize;
        public RoomCoordinates maxSizeInBlocks => maxBlocks;
        public int blockSize => cellsPerBlock;
        public int FloorTilesCount => floorTilesPerBlock;
        public int expandStep => step;
        public int autoFillUpRoomLimit => roomLimit;
        public int autoFillUpQueueLimit => queueLimit;
        public int queueRunThreshold => queueRunPlaces;
        public float queueSpawnChancePerFreeSlotPerMinute => queueSpawnChance;
        public float delayQueueStart => queueStartDelay;
        public bool noSpawnWhenTutorialRunning => noSpawnInTutorial;
        public int adaptiveSpawnRateStartLevel => adaptiveSpawnLevel;
    }
}
