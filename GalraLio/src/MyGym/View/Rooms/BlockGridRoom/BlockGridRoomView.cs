/*
 * Builds and maintains the visible geometry of a room laid out as a grid of square blocks, each
 * either unlocked or locked. The conductor supplies the grid size and the block size, and
 * blocksSetup holds one authoring entry per block in shell order. UpdateRuntimeBlocksData fills
 * blocksRuntimeData with each block's coordinates and unlock flag. RebuildRoom then empties a
 * child root and creates the floor, roof, wall and corner prefabs for each block, plus expand
 * cells on locked blocks that border open space. Camera-driven queries pick the nearest matching
 * block for focus, equipment placement and expansion, while random-point queries sample unlocked
 * blocks. Runtime data must be filled before each rebuild, and SetNewSize reapplies the remembered
 * sprites afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.CustomAssets;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.ExtensionHelpers;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Utils;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    /// <summary>
    /// Runs in edit mode too, so Awake, Start and the rebuild also execute in the editor; the
    /// generated pieces are then kept out of saving by SetNoSaveFlags.
    /// </summary>
    [AddComponentMenu("Kingdom/View/Rooms/Block Grid Room/Block Grid Room View")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RoomConductor))]
    [ExecuteInEditMode]
    public class BlockGridRoomView : RoomView
    {
        /// <summary>
        /// Name of the child transform that holds every generated block object; CleanupBlocksRoot
        /// finds it by this name or creates it.
        /// </summary>
        static readonly string roomBlocksObjectName = "_Blocks";

        /// <summary>
        /// One entry per block, indexed in the shell order of GetBlockIdxForRoomCoordinates rather
        /// than row by row. Its length sets the size of blocksRuntimeData, and it must cover every
        /// block of maxDimensions, or UpdateRuntimeBlocksData indexes past its end.
        /// </summary>
        [Header("Room blocks setup")]
        [SerializeField]
        [Tooltip("Maximum size in a number of blocks by each side"),InspectorHelpers.ReorderableList]
        protected BlockSetupInfo[] blocksSetup;
        /// <summary>
        /// Prefab sets for the generated pieces, each picked through GetVariation. Floor, roof and
        /// locked-block pieces use the block index, while wall and corner pieces use the block
        /// index times four plus the side.
        /// </summary>
        [SerializeField]
        [Header("Room blocks parts setup")]
        protected PrefabWithVariations roomPartCornerInwardPrefabs;
        [SerializeField]
        protected PrefabWithVariations roomPartCornerOutwardPrefabs;
        [SerializeField]
        protected PrefabWithVariations roomPartFloorPrefabs;
        [SerializeField]
        protected PrefabWithVariations roomPartRoofPrefabs;
        [SerializeField]
        protected PrefabWithVariations roomPartWallCenterPrefabs;
        [SerializeField]
        protected PrefabWithVariations roomPartWallSidePrefabs;
        [SerializeField]
        protected PrefabWithVariations roomPartLockedFarBlockPrefab;
        [SerializeField]
        protected PrefabWithVariations roomPartLockedNearBlockPrefab;
        [SerializeField]
        protected UnblockableCell UnblockableCellPrefab;
        
        [SerializeField]
        [Header("Expand marker material replacement settings.")]
        protected MaterialsReplacementPolicy expandMarkerMaterialsReplacementPolicy;
        [SerializeField]
        protected string selectedExpandMarkerMaterialsReplacementPolicyName;
        /// <summary>
        /// Spread the rotation chosen by CalculateRotationVariativity for roofs and locked-block
        /// pieces; a value of zero or less skips that step.
        /// </summary>
        [SerializeField]
        protected int rotationVariativityMultiplier = 1;
        [SerializeField]
        protected int rotationVariativityModulus = 3;
        /// <summary>
        /// Objects tagged as roof, collected at the end of RebuildRoom and hidden by
        /// UpdateActiveRoomToggles while the room is active; null until a rebuild.
        /// </summary>
        private GameObject[] roofObjects;

        /// <summary>
        /// Per-block state: grid coordinates, unlock flag and, for a locked block that shares a
        /// side with an unlocked one, the expand cell created by RebuildRoom.
        /// </summary>
        public struct BlockRuntimeData
        {
            public bool unlocked;
            public RoomCoordinates blockCoords;

            public UnblockableCell UnblockableCell;

            /// <summary>
            /// RebuildRoom uses this with coordinates (-1,-1) and unlocked false for neighbours
            /// outside the grid, so the room edge counts as locked.
            /// </summary>
            public BlockRuntimeData(RoomCoordinates blockCoords, bool unlocked)
            {
                this.blockCoords = blockCoords;
                this.unlocked = unlocked;
                this.UnblockableCell = null;

            }
        }

        /// <summary>
        /// Picks one prefab out of a set from an index, so neighbouring blocks get a repeatable but
        /// varied look.
        /// </summary>
        [Serializable]
        public struct PrefabWithVariations 
        {
            public GameObject[] prefabs;
            public int multiplier;
            public int modulus;
            public int shift;

            /// <summary>
            /// Multiplies the index, reduces it by the modulus, then adds shift and wraps by the
            /// prefab count; a multiplier or modulus of zero or less skips that step. Example:
            /// three prefabs, multiplier 2, modulus 5, shift 1 and index 4 give 8, then 3, then
            /// (3+1)%3 = 1. Returns null for a null or empty set, and callers then place nothing.
            /// </summary>
            public GameObject GetVariation(int inputIndex)
            {
                if (prefabs != null && prefabs.Length > 0)
                {
                    if (multiplier > 0)
                        inputIndex *= multiplier;
                    if (modulus > 0)
                        inputIndex %= modulus;
                    return prefabs[(inputIndex + shift) % prefabs.Length];
                }
                return null;
            }
        }

        /// <summary>
        /// Per-block authoring flags. PremadeSides lists the sides and corners that get no
        /// generated wall pieces, and premadeRoof and premadeFloor skip the generated roof and
        /// floor. debugUnlocked is the unlock state used when no unlock map is given.
        /// </summary>
        [Serializable]
        public struct BlockSetupInfo 
        {
            public BlockSide[] PremadeSides;
            public bool premadeRoof;
            public bool premadeFloor;
            public bool debugUnlocked;
        }

        /// <summary>
        /// Parallel to blocksSetup with the same index. It must be filled by
        /// UpdateRuntimeBlocksData before RebuildRoom reads coordinates and unlock flags from it.
        /// </summary>
        BlockRuntimeData[] blocksRuntimeData;
        /// <summary>
        /// Sides in the order North, East, South, West. A side's position here is also its index
        /// into Rotation.Angles, and siblingBlocksCorners holds the matching corner at the same
        /// position.
        /// </summary>
        static readonly BlockSide[] SiblingBlocksSide = new BlockSide[] { BlockSide.North, BlockSide.East, BlockSide.South, BlockSide.West };
        static readonly BlockSide[] siblingBlocksCorners = new BlockSide[] { BlockSide.NorthWest, BlockSide.NorthEast, BlockSide.SouthEast, BlockSide.SouthWest };

        /// <summary>
        /// Block grid size from the conductor's setup, or one by one when there is no conductor.
        /// </summary>
        RoomCoordinates maxDimensions { get { return roomConductor == null ? RoomCoordinates.one : roomConductor.roomSetupDataInfo.maxSizeInBlocks; } }

        /// <summary>
        /// Centre of the unlocked block nearest to the main camera's look-at point; falls back to
        /// the base focus when there is no CameraController or no unlocked block.
        /// </summary>
        public override Vector3 homeFocusPosition
        {
            get
            {
                CameraController c = Camera.main.GetComponent<CameraController>();
                if (c != null)
                {
                    Vector3 point = c.LookAtPoint;
                    int blockIdx = FindRoomBlockClosestToPosition(point, FindRoomBlockMode.Unlocked);
                    if (blockIdx >= 0)
                    {
                        return GetBlockCenterWorldPosition(blockIdx);
                    }
                }

                return base.homeFocusPosition;
            }
        }

        /// <summary>
        /// Set by CleanupBlocksRoot; parent of every generated block object.
        /// </summary>
        Transform blocksRoot;
        /// <summary>
        /// Collected at the end of a play-mode rebuild and nulled by cleanup; the sprite setters
        /// retile every renderer in these lists.
        /// </summary>
        TiledSpriteRenderer[] floorSpriteRenderers;
        TiledSpriteRenderer[] wallSpriteRenderers;
        /// <summary>
        /// Last sprites actually applied; SetNewSize reapplies them after each rebuild.
        /// </summary>
        Sprite lastWallSprite;
        Sprite lastFloorSprite;
        int? editorStateHashCode;

        /// <summary>
        /// Only in play mode: creates a blank setup of x times y entries when none is assigned, and
        /// sizes the runtime data to match it. In edit mode UpdateRuntimeBlocksData allocates the
        /// runtime data instead.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            if (Application.isPlaying)
            {
                if (blocksSetup == null)
                {
                    blocksSetup = new BlockSetupInfo[maxDimensions.x * maxDimensions.y];
                }

                blocksRuntimeData = new BlockRuntimeData[blocksSetup.Length];
            }
        }

        /// <summary>
        /// Fills the runtime data from the setup's debug unlock flags. Only the editor rebuilds
        /// here; in play mode the geometry appears on the first SetNewSize.
        /// </summary>
        protected void Start()
        {
            base.Start();
            UpdateRuntimeBlocksData();
            if (!Application.isPlaying)
            {
                RebuildRoom();
            }
        }

        /// <summary>
        /// The rebuild destroys the tiled renderers, so the last wall and floor sprites are applied
        /// again to the new ones. Roof toggles run last because the rebuild replaced the roof list.
        /// </summary>
        public override void SetNewSize(int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate)
        {
            UpdateRuntimeBlocksData(unlockedBlocks);
            RebuildRoom();
            if (lastWallSprite != null)
            {
                SetWallsSprite(lastWallSprite);
            }
            if(lastFloorSprite != null)
            {
                SetFloorSprite(lastFloorSprite);
            }
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
            UpdateActiveRoomToggles(isActivated);
        }

        /// <summary>
        /// Overhead expand icons keep tracking their world position while the room is active or
        /// still at expand level 0.
        /// </summary>
        public override void SetActiveState(bool state)
        {
            base.SetActiveState(state);
            UpdateActiveRoomToggles(isActivated);
            if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
                expandOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
            if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
                expandPendingOverheadIcon.icon.worldPositionProvider.enabled = isActivated || expandLevel == 0;
        }

        /// <summary>
        /// The sprite is remembered only when renderers exist, and they are collected only in play
        /// mode. A sprite set before the first play-mode rebuild is therefore not reapplied by
        /// SetNewSize.
        /// </summary>
        public override void SetWallsSprite(Sprite sprite)
        {
            if (wallSpriteRenderers != null && sprite != null)
            {
                foreach (TiledSpriteRenderer tiledRenderer in wallSpriteRenderers)
                {
                    tiledRenderer.SetTiling(tiledRenderer.size, sprite, tiledRenderer.tileAnchor, tiledRenderer.tileOffset);
                }
                lastWallSprite = sprite;
            }
        }
        public override void SetFloorSprite(Sprite sprite)
        {
            if (floorSpriteRenderers != null && sprite != null)
            {
                foreach (TiledSpriteRenderer tiledRenderer in floorSpriteRenderers)
                {
                    tiledRenderer.SetTiling(tiledRenderer.size, sprite, tiledRenderer.tileAnchor, tiledRenderer.tileOffset);
                }
                lastFloorSprite = sprite;
            }
        }

        /// <summary>
        /// Expands at the first block that holds an expand cell; First throws if no block has one.
        /// </summary>
        public override void StartExpand()
        {
            var unlockableCell = blocksRuntimeData.First((data) => data.UnblockableCell != null);

            StartExpand(unlockableCell.UnblockableCell.BlockIndex);
        }

        /// <summary>
        /// Does nothing while the room is inactive. When expansion is available and the prepare
        /// request succeeds, the camera moves to the locked block nearest its look-at point that
        /// touches unlocked space by a side. That block need not be blockIdx, and only blockIdx
        /// shows its preview. Otherwise OnCannotExpand runs, and RequestStartExpand is sent in both
        /// cases.
        /// </summary>
        public void StartExpand(int blockIdx)
        {
            if (!isActivated)
            {
                return;
            }

            Debug.Log($"{expandAvailabilityState}");

            if (expandAvailabilityState == ExpandAvailabilityState.ExpandAvailable)
            {
                if (SendPrepareToExpandRequest())
                {
                    CameraController c = Camera.main.GetComponent<CameraController>();
                    if (c != null)
                    {
                        Vector3 point = c.LookAtPoint;
                        int closestBlockIdx = FindRoomBlockClosestToPosition(point, FindRoomBlockMode.LockedSideOnly);
                        if (closestBlockIdx >= 0)
                        {
                            Vector3 position = GetBlockCenterWorldPosition(closestBlockIdx);
                            c.AutoMoveTo(position.x, position.z);
                        }
                    }

                    for (int i = 0; i < blocksRuntimeData.Length; i++)
                    {
                        var unblockableCell = blocksRuntimeData[i].UnblockableCell;
                        // ReferenceEquals compares the reference itself, bypassing Unity's
                        // overloaded equality, which also treats destroyed objects as null.
                        if (ReferenceEquals(unblockableCell, null))
                        {
                            continue;
                        }

                        unblockableCell.ShowPreview(i == blockIdx);
                    }
                }
            }
            else
            {
                OnCannotExpand();
            }

            RequestStartExpand(blockIdx);
        }

        /// <summary>
        /// Pans the camera to the centre of the given block, computed as in
        /// GetBlockCenterWorldPosition, shifted by the world offset of the HUD's left focus point.
        /// The offset's x is added to world x and its y to world z. Always returns true, even with
        /// no camera or a negative index.
        /// </summary>
        public override bool CheckForExpandStart(bool canExpandX, bool canExpandY, int blockIndex)
        {
            CameraController c = Camera.main.GetComponent<CameraController>();
            if (c != null)
            {
                if (blockIndex >= 0)
                {
                    RoomCoordinates blockCenterOffset = new RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize / 2, roomConductor.roomSetupDataInfo.blockSize / 2);
                    var targetPosition = (new RoomCoordinates(blocksRuntimeData[blockIndex].blockCoords.x * roomConductor.roomSetupDataInfo.blockSize, blocksRuntimeData[blockIndex].blockCoords.y * roomConductor.roomSetupDataInfo.blockSize) + blockCenterOffset);
                    Vector3 position = roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(targetPosition));
                    Vector3 offset = c.GetWorldOffsetForNormalizedScreenPoint( gui.hud.focusPointLeft025.anchorMin );
                    c.AutoMoveTo(position.x + offset.x, position.z + offset.y);
                }
            }

            return true;
        }

        /// <summary>
        /// Hides every block's expand preview before handing over to the base class.
        /// </summary>
        public override void ExpandEnded()
        {
            for (int i = 0; i < blocksRuntimeData.Length; i++)
            {
                var unblockableCell = blocksRuntimeData[i].UnblockableCell;
                if (ReferenceEquals(unblockableCell, null))
                {
                    continue;
                }

                unblockableCell.ShowPreview(false);
            }

            base.ExpandEnded();
        }

        public override bool GetZoneCenter(string zoneName, out Vector3 position)
        {
            return base.GetZoneCenter(zoneName, out position);
        }
        
        public override bool GetZoneCenterLocal(string zoneName, out Vector3 position)
        {
          return base.GetZoneCenterLocal(zoneName, out position);
        }

        /// <summary>
        /// For the whole-room zone, the point comes from a random unlocked block and is mapped from
        /// room cells to local space, then to world space through the room object. Returns false
        /// with a zero position when nothing is unlocked; other zones go to the base class.
        /// </summary>
        public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
        {
            if (zoneName == CharacterDestination.wholeRoom)
            {
                RoomCoordinates posTmp;
                if (GenerateRandomPointInsideUnlockedSpace(out posTmp))
                {
                    position = roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(posTmp));
                    return true;
                }
                position = Vector3.zero;
                return false;
            }

            return base.GenerateRandomPointInsideZone(zoneName, out position);
        }

        /// <summary>
        /// Same as the world variant, but the result stays in local room space.
        /// </summary>
        public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition)
        {
            if (zoneName == CharacterDestination.wholeRoom)
            {
                RoomCoordinates posTmp;
                if (GenerateRandomPointInsideUnlockedSpace(out posTmp))
                {
                    localPosition = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(posTmp);
                    return true;
                }

                localPosition = Vector3.zero;
                return false;
            }

            return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition);
        }

        /// <summary>
        /// Adds a random yaw around the up axis to the whole-room point, or an identity rotation
        /// when no point is found.
        /// </summary>
        public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
        {
            if (zoneName == CharacterDestination.wholeRoom)
            {
                RoomCoordinates posTmp;
                if (GenerateRandomPointInsideUnlockedSpace(out posTmp))
                {

                    position = roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(posTmp));
                    rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f - Mathf.Epsilon), Vector3.up);
                    return true;
                }

                position = Vector3.zero;
                rotation = Quaternion.identity;
                return false;
            }

            return base.GenerateRandomPointInsideZone(zoneName, out position, out rotation);
        }

        /// <summary>
        /// Local-space counterpart of the method above, with the same random yaw.
        /// </summary>
        public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation)
        {
            if (zoneName == CharacterDestination.wholeRoom)
            {
                RoomCoordinates posTmp;
                if (GenerateRandomPointInsideUnlockedSpace(out posTmp))
                {
                    localPosition = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(posTmp);
                    rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f - Mathf.Epsilon), Vector3.up);
                    return true;
                }

                localPosition = Vector3.zero;
                rotation = Quaternion.identity;
                return false;
            }

            return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out rotation);
        }

        /// <summary>
        /// Picks one unlocked block uniformly, then a cell inside it. The integer Random.Range
        /// excludes its upper bound, so each offset runs from 0 to blockSize−2. With blockSize 4
        /// and block (2,1), the result lies in x 8–10 and y 4–6.
        /// </summary>
        bool GenerateRandomPointInsideUnlockedSpace(out RoomCoordinates position)
        {
            BlockRuntimeData[] unlockedBlocks = blocksRuntimeData.Where(brd => brd.unlocked).ToArray();
            if (unlockedBlocks != null && unlockedBlocks.Length > 0)
            {
                BlockRuntimeData selectedBlock = unlockedBlocks[UnityEngine.Random.Range(0, unlockedBlocks.Length)];
                position = new RoomCoordinates(
                    selectedBlock.blockCoords.x * roomConductor.roomSetupDataInfo.blockSize + UnityEngine.Random.Range(0, roomConductor.roomSetupDataInfo.blockSize - 1),
                    selectedBlock.blockCoords.y * roomConductor.roomSetupDataInfo.blockSize + UnityEngine.Random.Range(0, roomConductor.roomSetupDataInfo.blockSize - 1)
                 );
                return true;
            }
            position = RoomCoordinates.zero;
            return false;
        }

        /// <summary>
        /// Starts the free-space search at the unlocked block nearest the camera's look-at point,
        /// with the item's footprint centred on the block centre. Example: blockSize 6, block (1,2)
        /// and size (2,3) give centre (9,15) minus (1,1), which is (8,14). Falls back to the base
        /// search without a camera or an unlocked block.
        /// </summary>
        public override EquipmentPlacement FindFreeSpaceForEquipment(RoomCoordinates size)
        {
            CameraController c = Camera.main.GetComponent<CameraController>();
            if (c != null)
            {
                Vector3 point = c.LookAtPoint;
                int blockIdx = FindRoomBlockClosestToPosition(point, FindRoomBlockMode.Unlocked);
                if (blockIdx >= 0)
                {
                    Debug.LogFormat("Block idx: {0}", blockIdx);
                    RoomCoordinates blockCoordsInRoom = blocksRuntimeData[blockIdx].blockCoords;
                    RoomCoordinates blockCenterOffset = new RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize / 2, roomConductor.roomSetupDataInfo.blockSize / 2);

                    RoomCoordinates blockCenter = (new RoomCoordinates(blockCoordsInRoom.x * roomConductor.roomSetupDataInfo.blockSize, blockCoordsInRoom.y * roomConductor.roomSetupDataInfo.blockSize) + blockCenterOffset) - new RoomCoordinates(size.x / 2, size.y / 2);

                    return roomConductor.FindFreeSpace(blockCenter, size);
                }
            }

            return base.FindFreeSpaceForEquipment(size);
        }

        /// <summary>
        /// Roofs follow the inverse of the state: shown while the room is inactive, hidden while it
        /// is active.
        /// </summary>
        protected override void UpdateActiveRoomToggles(bool state)
        {
            base.UpdateActiveRoomToggles(state);
            if (roofObjects != null)
            {
                foreach (GameObject roofGo in roofObjects)
                {
                    roofGo.SetActive(!state);
                }
            }
        }
        
        /// <summary>
        /// Returns the neighbouring coordinates in a direction: North is y−1, South y+1, East x−1
        /// and West x+1, and diagonals combine two of these. The result may lie outside the grid,
        /// so callers check IsInConstraints first.
        /// </summary>
        static RoomCoordinates GetCoordinatesForSide(RoomCoordinates from, BlockSide side)
        {
            switch (side)
            {
                case BlockSide.North: return new RoomCoordinates(from.x, from.y - 1);
                case BlockSide.NorthEast: return new RoomCoordinates(from.x - 1, from.y - 1);
                case BlockSide.East: return new RoomCoordinates(from.x - 1, from.y);
                case BlockSide.SouthEast: return new RoomCoordinates(from.x - 1, from.y + 1);
                case BlockSide.South: return new RoomCoordinates(from.x, from.y + 1);
                case BlockSide.SouthWest: return new RoomCoordinates(from.x + 1, from.y + 1);
                case BlockSide.West: return new RoomCoordinates(from.x + 1, from.y);
                case BlockSide.NorthWest: return new RoomCoordinates(from.x + 1, from.y - 1);
                default: return from;
            }
        }

        /// <summary>
        /// Numbers blocks in square shells growing from (0,0). In a 3×3 grid, (0,0) is 0; (1,0),
        /// (1,1) and (0,1) are 1–3; (2,0), (2,1), (2,2), (1,2) and (0,2) are 4–8. Each shell runs
        /// from (ring,0) up to (ring,ring), then back along x to (0,ring). The clamps and the last
        /// term only change the result for rows with y at or above the grid's width.
        /// </summary>
        static int GetBlockIdxForRoomCoordinates(RoomCoordinates maxSize, RoomCoordinates coords)
        {
            int minX = Math.Min(maxSize.x-1, coords.x);
            int minY = Math.Min(maxSize.y-1, coords.y);
            int ring = Math.Max(minX, minY);
            return Math.Min(maxSize.x-1, ring) * Math.Min(maxSize.x-1, ring) + Math.Min(maxSize.y-1, coords.y) + (ring - coords.x) + (maxSize.x - 2) * (coords.y - Math.Min(maxSize.x-1, coords.y));
        }

        /// <summary>
        /// Local position of a block centre in world units. A block spans blockSize cells times
        /// cellSize, the centre sits half a span in, and axes flagged by the mapper are negated.
        /// Example: blockSize 4, cellSize 0.5 and block (1,3) give x 3 and z 7, or x −3 with flipX.
        /// </summary>
        Vector3 GetBlockLocalPos(RoomCoordinates blockCoords)
        {
            float blockSize = roomConductor.roomSetupDataInfo.blockSize * roomConductor.coordsMapper.cellSize;
            return new Vector3(
                (blockCoords.x * blockSize + blockSize * 0.5f) * (roomConductor.coordsMapper.flipX ? -1 : 1),
                0.0f,
                (blockCoords.y * blockSize + blockSize * 0.5f) * (roomConductor.coordsMapper.flipY ? -1 : 1));
        }

        /// <summary>
        /// Resizes the runtime array to the setup length, keeping existing entries, then visits
        /// every cell of maxDimensions and works on the entry at its shell index. Unlock flags come
        /// from the given map, or from debugUnlocked when no map is passed. Stored expand cells are
        /// kept here; RebuildRoom replaces them.
        /// </summary>
        void UpdateRuntimeBlocksData(bool[] unlockedBlocks = null)
        {
            if (blocksRuntimeData == null)
            {
                blocksRuntimeData = new BlockRuntimeData[blocksSetup.Length];
            }
            else if (blocksRuntimeData.Length != blocksSetup.Length)
            {
                Array.Resize(ref blocksRuntimeData, blocksSetup.Length);
            }

            for (int y = 0; y < maxDimensions.y; y++)
            {
                for (int x = 0; x < maxDimensions.x; x++)
                {
                    RoomCoordinates blockCoords = new RoomCoordinates(x, y);
                    int blockIdx = GetBlockIdxForRoomCoordinates(maxDimensions, blockCoords);
                    BlockRuntimeData blockData;
                    if (unlockedBlocks != null)
                    {
                        // Blocks whose index lies past the end of the map keep their previous
                        // unlock flag.
                        if (blockIdx < unlockedBlocks.Length)
                        {
                            blockData = blocksRuntimeData[blockIdx];
                            blockData.unlocked = unlockedBlocks[blockIdx];
                            blocksRuntimeData[blockIdx] = blockData;
                        }
                    }
                    else
                    {
                        blockData = blocksRuntimeData[blockIdx];
                        blockData.unlocked = blocksSetup[blockIdx].debugUnlocked;
                        blocksRuntimeData[blockIdx] = blockData;
                    }

                    // Coordinates are written for every block in both branches, so each entry
                    // knows its grid position after any update.
                    blockData = blocksRuntimeData[blockIdx];
                    blockData.blockCoords = blockCoords;
                    blocksRuntimeData[blockIdx] = blockData;
                }
            }
        }

        /// <summary>
        /// Same scheme as GetVariation, using the view's own multiplier and modulus, then wrapping
        /// by the number of angles. Example: multiplier 1, modulus 3 and index 7 give 1, so
        /// Rotation.Angles[1 % count] is used.
        /// </summary>
        Quaternion CalculateRotationVariativity(int inputIndex)
        {
            if (rotationVariativityMultiplier > 0)
            {
                inputIndex *= rotationVariativityMultiplier;
            }

            if (rotationVariativityModulus > 0)
            {
                inputIndex %= rotationVariativityModulus;
            }

            return Rotation.Angles[inputIndex % Rotation.Angles.Length];
        }

        /// <summary>
        /// Returns false when this component or its transform no longer exists, as reported by
        /// Unity's boolean checks. Otherwise finds or creates the blocks root, aligned with the
        /// room object when there is a conductor, and empties it. The cached roof and renderer
        /// lists are cleared because they point at the removed pieces.
        /// </summary>
        bool CleanupBlocksRoot()
        {
            if (!this || !base.transform || !base.transform.gameObject)
            {
                return false;
            }
            blocksRoot = base.transform.Find(roomBlocksObjectName);
            if (blocksRoot == null)
            {
                blocksRoot = new GameObject(roomBlocksObjectName).transform;
                blocksRoot.SetParent(base.transform, false);
                if (roomConductor != null)
                {
                    blocksRoot.position = roomConductor.roomObject.transform.position;
                    blocksRoot.rotation = roomConductor.roomObject.transform.rotation;
                }
                else
                {
                    blocksRoot.localPosition = Vector3.zero;
                    blocksRoot.localRotation = Quaternion.identity;
                }
            }

            // removing children objects
            var blockChildrenToDestroy = new List<Transform>(blocksRoot.childCount);
            // Children are gathered first, because destroying them while indexing would change
            // childCount mid-loop.
            for (int i = 0; i < blocksRoot.childCount; i++)
            {
                blockChildrenToDestroy.Add(blocksRoot.GetChild(i));
            }

            foreach (var child in blockChildrenToDestroy)
            {
                // Destroy in play mode is deferred to the end of the frame, so each old piece is
                // first untagged, disabled and detached. Otherwise the tag searches at the end of
                // RebuildRoom, in the same frame, would still find it.
                child.tag = "Untagged";
                child.gameObject.SetActive(false);
                child.parent = null; // Detach Block Parent and all it's children from room
                if (Application.isPlaying)
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    DestroyImmediate(child.gameObject);
                }
            }

            roofObjects = null;
            floorSpriteRenderers = null;
            wallSpriteRenderers = null;
            return true;
        }

        /// <summary>
        /// In the editor, flags the object, its transform and by default all descendants so they
        /// are neither saved to the scene or build nor editable; every rebuild generates them
        /// again. Does nothing in play mode.
        /// </summary>
        void SetNoSaveFlags(GameObject go, bool recursive = true)
        {
            if (!Application.isPlaying)
            {
                Transform tr = go.transform;
                go.hideFlags |= HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
                tr.hideFlags |= HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor | HideFlags.NotEditable;

                if (recursive)
                {
                    int childCount = tr.childCount;
                    for (int i = 0; i < childCount; ++i)
                    {
                        Transform child = tr.GetChild(i);
                        if (child != null && child.gameObject != null)
                            SetNoSaveFlags(child.gameObject, true);
                    }
                }
            }
        }

        /// <summary>
        /// The root is emptied, the conductor's unlocked cell map is reset, and then each block is
        /// built from blocksRuntimeData, so that data must already hold current coordinates and
        /// unlock flags. Unlocked blocks get floor, roof and wall pieces. Locked blocks get a near
        /// or far filler piece and, when they share a side with unlocked space, an expand cell. The
        /// roof and renderer lists are gathered at the end.
        /// </summary>
        void RebuildRoom()
        {
            if (!CleanupBlocksRoot())
                return;

            if (roomConductor == null)
            {
                Debug.LogWarningFormat("{0}: missing Room Conductor component, cannot rebuild room!", this.gameObject == null ? "?" : this.gameObject.name);
                return;
            }

            roomConductor.ResetUnlockedCellsMap();

            roofObjects = null;
            floorSpriteRenderers = null;
            wallSpriteRenderers = null;

            // Number of BlockSide values, used as the loop bound for the locked block's neighbour
            // test.
            int sizeOfSides = Enum.GetValues(typeof(BlockSide)).Length;

            if (blocksRoot != null && blocksSetup != null && blocksSetup.Length > 0)
            {
                for (int idx = 0; idx < blocksSetup.Length; ++idx)
                {
                    BlockSetupInfo currSetup = blocksSetup[idx];
                    GameObject blockGo;
                    // Block objects are named by their zero-padded index, so block 7 becomes
                    // "007".
                    string blockName = idx.ToString("D3");
                    RoomCoordinates blockCoords = blocksRuntimeData[idx].blockCoords;

                    blockGo = new GameObject(blockName);
                    SetNoSaveFlags(blockGo);
                    blockGo.transform.SetParent(blocksRoot);
                    blockGo.transform.localPosition = GetBlockLocalPos(blockCoords);

                    // Clears every block's expand cell reference; only qualifying locked blocks
                    // get a new one below.
                    BlockRuntimeData runtimeData = blocksRuntimeData[idx];
                    runtimeData.UnblockableCell = null;
                    blocksRuntimeData[idx] = runtimeData;

                    if (blocksRuntimeData[idx].unlocked)
                    {
                        // floor
                        var floorVariation = roomPartFloorPrefabs.GetVariation(idx);
                        if (floorVariation != null && !currSetup.premadeFloor)
                        {
                            var floorGo = Instantiate(floorVariation);
                            floorGo.transform.SetParent(blockGo.transform, false);
                            SetNoSaveFlags(floorGo);
                            //Offset the floor texture tiling based on block's position
                            var sprRend = floorGo.GetComponentInChildren<TiledSpriteRenderer>();
                            if (sprRend != null)
                            {
                                // Odd block coordinates shift the floor tiling by half a tile on
                                // that axis, so block (3,2) uses offset (0.5, 0).
                                float offsetX = (blockCoords.x % 2 == 0) ? 0 : 0.5f;
                                float offsetZ = (blockCoords.y % 2 == 0) ? 0 : 0.5f;
                                sprRend.SetTiling(sprRend.size, sprRend.sprite, sprRend.tileAnchor, new Vector2(offsetX, offsetZ));
                            }
                        }

                        // roof
                        var roofVariation = roomPartRoofPrefabs.GetVariation(idx);
                        if (roofVariation != null && !currSetup.premadeRoof)
                        {
                            var roofGo = Instantiate(roofVariation);
                            SetNoSaveFlags(roofGo);
                            roofGo.transform.SetParent(blockGo.transform, false);
                            roofGo.transform.localRotation = CalculateRotationVariativity(idx);
                        }
                        // sides
                        for (int sideInRotDirection = 0; sideInRotDirection < 4; ++sideInRotDirection)
                        {
                            // Each pass handles one side and the corner before it, so the four
                            // passes cover all four edges and all four corners of the block.
                            BlockSide sideDirection = SiblingBlocksSide[sideInRotDirection];
                            BlockSide cornerDirection = siblingBlocksCorners[sideInRotDirection];

                            // For side i, prevSideIdx is the previous side in clockwise order, with
                            // North preceded by West. The corner is the diagonal between them, for
                            // example NorthWest for North.
                            int sideIdx = sideInRotDirection % 4;
                            int prevSideIdx = (sideInRotDirection + 3) % 4;
                            RoomCoordinates side = GetCoordinatesForSide(blockCoords, SiblingBlocksSide[sideIdx]);
                            RoomCoordinates sideAlter = GetCoordinatesForSide(blockCoords, SiblingBlocksSide[prevSideIdx]);
                            RoomCoordinates corner = GetCoordinatesForSide(blockCoords, siblingBlocksCorners[sideIdx]);

                            // Neighbours outside the grid are replaced by a locked placeholder, so
                            // the room border gets walls just as a locked neighbour would.
                            BlockRuntimeData sideData = side.IsInConstraints(maxDimensions) ? blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, side)] : new BlockRuntimeData(new RoomCoordinates(-1, -1), false);
                            BlockRuntimeData sideAlterData = sideAlter.IsInConstraints(maxDimensions) ? blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, sideAlter)] : new BlockRuntimeData(new RoomCoordinates(-1, -1), false);
                            BlockRuntimeData cornerData = corner.IsInConstraints(maxDimensions) ? blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, corner)] : new BlockRuntimeData(new RoomCoordinates(-1, -1), false);

                            // center walls
                            var wallCenter = roomPartWallCenterPrefabs.GetVariation((idx * 4) + sideInRotDirection);
                            // A centre wall stands on each side whose neighbour is locked or off
                            // the grid. The index idx·4 + side spreads variations, so block 2 on
                            // West (3) uses 11.
                            if (wallCenter != null && (currSetup.PremadeSides == null || !currSetup.PremadeSides.Contains(sideDirection)))
                            {
                                if (!sideData.unlocked)
                                {
                                    var wallPiece = Instantiate(wallCenter);
                                    wallPiece.name = string.Format("{0} ({1})", wallCenter.name, sideDirection);
                                    SetNoSaveFlags(wallPiece);
                                    wallPiece.transform.SetParent(blockGo.transform, false);
                                    // Each piece is turned by the angle at its side's position, so
                                    // one prefab serves all four sides.
                                    wallPiece.transform.localRotation = Rotation.Angles[sideInRotDirection];
                                }
                            }

                            // side walls
                            var wallSide = roomPartWallSidePrefabs.GetVariation((idx * 4) + sideInRotDirection);
                            // A side piece goes where this side is closed, the previous side is
                            // open and the diagonal between them is locked, ending the wall next
                            // to the opening.
                            if (wallSide != null && (currSetup.PremadeSides == null || !currSetup.PremadeSides.Contains(cornerDirection)))
                            {
                                if (!sideData.unlocked && sideAlterData.unlocked && !cornerData.unlocked)
                                {
                                    var wallPiece = Instantiate(wallSide);
                                    wallPiece.name = string.Format("{0} ({1})", wallSide.name, sideDirection);
                                    SetNoSaveFlags(wallPiece);
                                    wallPiece.transform.SetParent(blockGo.transform, false);
                                    wallPiece.transform.localRotation = Rotation.Angles[sideInRotDirection];
                                }
                            }

                            // outer corners
                            var cornerOutWalls = roomPartCornerOutwardPrefabs.GetVariation((idx * 4) + sideInRotDirection);
                            // An outer corner goes where both this side and the previous side are
                            // closed.
                            if (cornerOutWalls != null && (currSetup.PremadeSides == null || !currSetup.PremadeSides.Contains(cornerDirection)))
                            {
                                if (!sideData.unlocked && !sideAlterData.unlocked)
                                {
                                    var wallPiece = Instantiate(cornerOutWalls);
                                    wallPiece.name = string.Format("{0} ({1})", cornerOutWalls.name, cornerDirection);
                                    SetNoSaveFlags(wallPiece);
                                    wallPiece.transform.SetParent(blockGo.transform, false);
                                    wallPiece.transform.localRotation = Rotation.Angles[sideInRotDirection];
                                }
                            }

                            // inner corners
                            var cornerInWalls = roomPartCornerInwardPrefabs.GetVariation((idx * 4) + sideInRotDirection);
                            // An inner corner goes where both sides are open but the diagonal
                            // block between them is locked.
                            if (cornerInWalls != null && (currSetup.PremadeSides == null || !currSetup.PremadeSides.Contains(cornerDirection)))
                            {
                                if (sideData.unlocked && sideAlterData.unlocked && !cornerData.unlocked)
                                {
                                    var wallPiece = Instantiate(cornerInWalls);
                                    wallPiece.name = string.Format("{0} ({1})", cornerInWalls.name, cornerDirection);
                                    SetNoSaveFlags(wallPiece);
                                    wallPiece.transform.SetParent(blockGo.transform, false);
                                    wallPiece.transform.localRotation = Rotation.Angles[sideInRotDirection];
                                }
                            }
                        }
                    }
                    else // is locked
                    {
                        // Passes the conductor a rectangle that starts one cell before the block
                        // on both axes and is one cell larger on each axis. With blockSize 4 and
                        // block (1,0), that is origin (3,−1) and size (5,5).
                        roomConductor.SetUnlockedCellsMap(new RoomCoordinates(blockCoords.x * roomConductor.roomSetupDataInfo.blockSize - 1, blockCoords.y * roomConductor.roomSetupDataInfo.blockSize - 1),
                                                          new RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize + 1, roomConductor.roomSetupDataInfo.blockSize + 1));
                        // Choose wall based on neighbour being unlocked
                        bool isNeighbourUnlocked = false;
                        // Picks the near-block prefab if any neighbour reached through the
                        // BlockSide values, taken by integer index from zero up to the enum's
                        // count, is unlocked; otherwise picks the far-block prefab.
                        for (int sideInRotDirection = 0; sideInRotDirection < sizeOfSides; ++sideInRotDirection)
                        {
                            RoomCoordinates side = GetCoordinatesForSide(blockCoords, (BlockSide)sideInRotDirection);
                            if (side.IsInConstraints(maxDimensions) && blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, side)].unlocked)
                            {
                                isNeighbourUnlocked = true;
                                break;
                            }
                        }

                        GameObject wallGo;
                        GameObject wallVariation = !isNeighbourUnlocked ? roomPartLockedFarBlockPrefab.GetVariation(idx) : roomPartLockedNearBlockPrefab.GetVariation(idx);
                        if (wallVariation != null)
                        {
                            wallGo = Instantiate(wallVariation);
                            SetNoSaveFlags(wallGo);
                            wallGo.transform.SetParent(blockGo.transform, false);
                            wallGo.transform.localRotation = CalculateRotationVariativity(idx);
                        }

                        // In the demo level game mode, locked blocks get no expand cell.
                        if (Application.isPlaying && PersistentCore.gameMode == GameMode.DemoLevel)
                        {
                            continue;
                        }

                        // Only the four direct sides count here, so a locked block that touches
                        // unlocked space only diagonally gets no expand cell.
                        List<BlockSide> unlockableSides = new List<BlockSide>();

                        for (int i = 0; i < SiblingBlocksSide.Length; ++i)
                        {
                            RoomCoordinates side = GetCoordinatesForSide(blockCoords, SiblingBlocksSide[i]);
                            if (side.IsInConstraints(maxDimensions) && blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, side)].unlocked)
                            {
                                unlockableSides.Add(SiblingBlocksSide[i]);
                            }
                        }

                        if (unlockableSides.Any())
                        {
                            UnblockableCell unblockableCell = Instantiate(UnblockableCellPrefab);
                            unblockableCell.transform.SetParent(blockGo.transform, false);
                            unblockableCell.Initialize(idx, unlockableSides);
                            // The cell was initialised with this block's index, and its
                            // ExpandRequested event is handled by StartExpand. In play mode the
                            // cell starts with its preview hidden.
                            unblockableCell.ExpandRequested += StartExpand;
                            SetNoSaveFlags(unblockableCell.gameObject);

                            runtimeData = blocksRuntimeData[idx];
                            runtimeData.UnblockableCell = unblockableCell;
                            blocksRuntimeData[idx] = runtimeData;
                            if (Application.isPlaying)
                            {
                                unblockableCell.ShowPreview(false);
                            }
                        }
                    }
                }

                // Searches from this view's transform rather than the blocks root, so the roof
                // list is not limited to generated pieces.
                roofObjects = transform.FindDeepChildsWithTag(roomRoofTag).ToArray();

                if (Application.isPlaying)
                {
                    if (roofObjects != null)
                    {
                        foreach (GameObject roofGo in roofObjects)
                        {
                            var pointerRouter = roofGo.GetComponent<EventHelpers.IPointerEventsRouter>();
                            if (pointerRouter != null)
                            {
                                // In play mode, a click on any roof that has a pointer router
                                // starts the transition into this room.
                                pointerRouter.onPointerClick += (ped) => { StartTransitionToRoom(); };
                            }
                        }
                    }

                    // Wall and floor renderers are collected only in play mode, which is why the
                    // sprite setters do nothing in the editor.
                    wallSpriteRenderers = transform.GetComponentsInChildsForObjectsWithTag<TiledSpriteRenderer>(roomWallTag, blocksSetup.Length * 50).ToArray();
                    floorSpriteRenderers = transform.GetComponentsInChildsForObjectsWithTag<TiledSpriteRenderer>(roomFloorTag, blocksSetup.Length).ToArray();
                }
            }
        }
        
        /// <summary>
        /// Filters for FindRoomBlockClosestToPosition. Any takes every block, LockedAny takes
        /// locked blocks and Unlocked takes unlocked ones. LockedSideOnly takes locked blocks that
        /// share a side with an unlocked block.
        /// </summary>
        enum FindRoomBlockMode
        {
            Any, LockedAny, LockedEdge, LockedSideOnly, Unlocked
        }

        /// <summary>
        /// Returns the index of the matching block whose world centre is nearest the given point,
        /// or −1 when nothing matches. Only a strictly smaller distance replaces the result, so on
        /// a tie the lower index wins.
        /// </summary>
        int FindRoomBlockClosestToPosition(Vector3 worldPosition, FindRoomBlockMode findMode)
        {
            float distance = float.MaxValue;
            int resultIdx = -1;
            int sizeOfSides = Enum.GetValues(typeof(BlockSide)).Length;
            for (int i = 0; i < blocksRuntimeData.Length; ++i)
            {
                BlockRuntimeData rtd = blocksRuntimeData[i];

                bool isMatch = false;
                switch (findMode)
                {
                    case FindRoomBlockMode.Any:
                        isMatch = true;
                        break;
                    case FindRoomBlockMode.LockedAny:
                        if (!rtd.unlocked)
                        {
                            isMatch = true;
                        }
                        break;
                    case FindRoomBlockMode.LockedEdge:
                        // LockedEdge checks the neighbours reached through every BlockSide value
                        // by integer index and matches as soon as one of them is unlocked.
                        for (int sideInRotDirection = 0; sideInRotDirection < sizeOfSides; ++sideInRotDirection)
                        {
                            RoomCoordinates sideCoords = GetCoordinatesForSide(rtd.blockCoords, (BlockSide)sideInRotDirection);
                            if (sideCoords.IsInConstraints(maxDimensions) && blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, sideCoords)].unlocked)
                            {
                                isMatch = true;
                                break;
                            }
                        }
                        break;
                    case FindRoomBlockMode.LockedSideOnly:
                        for (int sideIdx = 0; sideIdx < SiblingBlocksSide.Length; ++sideIdx)
                        {
                            RoomCoordinates side = GetCoordinatesForSide(rtd.blockCoords, SiblingBlocksSide[sideIdx]);
                            if (!rtd.unlocked && side.IsInConstraints(maxDimensions) && blocksRuntimeData[GetBlockIdxForRoomCoordinates(maxDimensions, side)].unlocked)
                            {
                                isMatch = true;
                                break;
                            }
                        }
                        break;
                    case FindRoomBlockMode.Unlocked:
                        if (rtd.unlocked)
                        {
                            isMatch = true;
                        }
                        break;
                }

                if (isMatch)
                {
                    Vector3 blockCenterWorld = GetBlockCenterWorldPosition(i);
                    float tmpDist = Vector3.Distance(blockCenterWorld, worldPosition);

                    if (tmpDist < distance)
                    {
                        distance = tmpDist;
                        resultIdx = i;
                    }
                }
            }
            return resultIdx;
        }

        /// <summary>
        /// Takes the block's first cell (blockSize times its coordinates) plus half a block by
        /// integer division, then maps cells to local space and local space to world space.
        /// Example: blockSize 5 and block (2,1) give cell (12,7). An index out of range yields the
        /// room object's position, or this object's position when there is no conductor.
        /// </summary>
        Vector3 GetBlockCenterWorldPosition(int blockIndex)
        {
            if (blockIndex >= 0 && blockIndex < blocksRuntimeData.Length)
            {
                RoomCoordinates blockCenterOffset = new RoomCoordinates(roomConductor.roomSetupDataInfo.blockSize / 2, roomConductor.roomSetupDataInfo.blockSize / 2);

                var targetPosition = (new RoomCoordinates(blocksRuntimeData[blockIndex].blockCoords.x * roomConductor.roomSetupDataInfo.blockSize, blocksRuntimeData[blockIndex].blockCoords.y * roomConductor.roomSetupDataInfo.blockSize) + blockCenterOffset);
                return roomConductor.roomObject.transform.TransformPoint(roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(targetPosition));
            }
            return roomConductor != null ? roomConductor.roomObject.transform.position : gameObject.transform.position;
        }
    }
}
