/*
 * Builds and maintains the visual grid of room blocks: each block within the room's maximum size
 * is either unlocked, getting a floor collider, painted floor tiles and a roof, or locked, getting
 * a locked-block prefab and, when it touches unlocked space, an expand sign. Start resets the
 * block root and creates the floor and wall builders, and in edit mode builds straight from the
 * inspector's blocksSetup. In play mode SetNewSize turns the unlocked RoomBlocks into a RoomDiff,
 * which RebuildRoom applies by destroying removed block objects and creating added ones, then
 * rebuilding the walls and committing the floor. blocksRuntimeData is the per-block state that the
 * spawn helpers, the expand flow, random point generation and equipment placement all read, so it
 * is replaced before each rebuild reads it. The expand flow runs from an expand sign or
 * StartExpand through a wall-equipment check to RequestStartExpand; CheckForExpandStart focuses
 * the camera and ExpandEnded hides the previews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;
using GalraLio.Shared.Utils;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Component = UnityEngine.Component;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RoomConductor))]
    [ExecuteInEditMode]
    public class BlockGridRoomView : RoomView
    {
        #region Editor inspector fields
        /// <summary>
        /// Edit-mode layout: a block is built unlocked when any entry here has its coordinates.
        /// Awake clears it in play mode, so only CreateFromEditorSetup reads it.
        /// </summary>
        [Header("Room blocks setup")]
        [Tooltip("Maximum size in a number of blocks by each side")]
        [ReorderableList]
        [SerializeField] protected BlockSetupInfo[] blocksSetup;

        /// <summary>
        /// Handed to the walls builder as ForbiddenSectors in Start.
        /// </summary>
        [SerializeField]
        protected BorderSectorInfo[] forbiddenBorders;
        
        [Header("Room blocks parts setup")]       
        [ReorderableList] [SerializeField]
        private WallPrefab[] wallParts;
        /// <summary>
        /// Instantiated once under every unlocked block; locked blocks get none.
        /// </summary>
        [SerializeField] [EditorAssigned] private GameObject floorCollider;
        [SerializeField] protected PrefabWithVariations roomPartRoofPrefabs;
        /// <summary>
        /// Used for locked blocks with no unlocked neighbour on any side; the near prefab below is
        /// used when at least one neighbour is unlocked.
        /// </summary>
        [SerializeField] protected PrefabWithVariations roomPartLockedFarBlockPrefab;
        [SerializeField] protected PrefabWithVariations roomPartLockedNearBlockPrefab;
        /// <summary>
        /// Spawned on locked blocks next to unlocked space to act as the expand sign and preview.
        /// </summary>
        [SerializeField] protected UnblockableCell UnblockableCellPrefab;

        /// <summary>
        /// Together with the modulus below, this turns a block's variety value into an index into
        /// Rotation.Angles; a value of zero or less skips that step.
        /// </summary>
        [SerializeField]
        protected int rotationVariativityMultiplier = 1;
        [SerializeField]
        protected int rotationVariativityModulus = 3;
        
        [CanBeNull] [EditorAssigned] [Header("Floor")] [SerializeField] Canvas floorCanvas;
        [SerializeField] private Sprite defaultFloorSprite;
        
        #endregion

        [Inject]
        public Game Game { get; set; }
        
        /// <summary>
        /// Becomes true at the end of the first RebuildRoom and stays true afterwards.
        /// </summary>
        public override bool IsReady => isConstructed;

        private bool IsPlaying => Application.isPlaying;

        private bool EditorMode => !Application.isPlaying;

        /// <summary>
        /// Prefers the centre of the unlocked block nearest to the main camera's look-at point, and
        /// falls back to the base position when there is no CameraController or no unlocked block.
        /// </summary>
        public override Vector3 HomeFocusPosition
        {
            get
            {
                var cam = Camera.main.GetComponent<CameraController>();
                if (cam != null)
                {
                    Vector3 lookAtPoint = cam.LookAtPoint;
                    var block = FindRoomBlockClosestToPosition(lookAtPoint, FindRoomBlockMode.Unlocked);
                    if (block != null)
                    {
                        return block.CenterWorldPosition;
                    }
                }
                
                return base.HomeFocusPosition;
            }
        }

        private IFloorBuilder floorBuilder;
        /// <summary>
        /// Maps block coordinates to the GameObject that RebuildRoom created for that block;
        /// RebuildRoom replaces and removes entries as the diff dictates.
        /// </summary>
        private IDictionary<RoomCoordinates, GameObject> blocks = new Dictionary<RoomCoordinates, GameObject>();

        public override IFloorBuilder FloorPainter => floorBuilder;

        private IOuterWallsBuilder wallsBuilder;

        private GameObject[] roofObjects;

        /// <summary>
        /// Size of the room in blocks, taken from the room setup data; without a RoomConductor it
        /// is a single block.
        /// </summary>
        private RoomCoordinates MaxDimensions =>
            RoomConductor != null ? RoomConductor.RoomSetupDataInfo.maxSizeInBlocks : RoomCoordinates.One;

        /// <summary>
        /// One entry for every block position in MaxDimensions, rebuilt whole on each update; null
        /// until the first build, which the random point generator checks for.
        /// </summary>
        private List<BlockRuntimeData> blocksRuntimeData;
        private Transform blocksRoot;
        private bool isConstructed;

        /// <summary>
        /// The four cardinal directions used to find neighbours that can be reached by expanding;
        /// some searches below walk every BlockSide value instead.
        /// </summary>
        private static readonly BlockSide[] SiblingBlocksSide = new[]
        {
            BlockSide.North,
            BlockSide.East,
            BlockSide.South,
            BlockSide.West
        };

        public override IOuterWallsBuilder WallsBuilder => wallsBuilder;

        /// <summary>
        /// In play mode the inspector layout is dropped, so the room can only be shaped by
        /// SetNewSize.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            if (Application.isPlaying)
            {
                blocksSetup = null;
            }
        }

        /// <summary>
        /// The old block root is destroyed before the builders are created, and the unlocked-cells
        /// map is reset, so every rebuild starts from an empty grid. Only edit mode builds here; in
        /// play mode the first SetNewSize call performs the first build.
        /// </summary>
        protected void Start()
        {
            base.Start();
            CleanupBlocksRoot();
            RoomConductor.ResetUnlockedCellsMap();
            
            floorBuilder = new FloorBuilder(floorCanvas, RoomConductor, RoomObject.transform);
            floorBuilder.Reset();

            wallsBuilder = new OuterWallsBuilder(floorCanvas)
            {
                Prefabs = this.wallParts,
                ForbiddenSectors = this.forbiddenBorders,
                Presets = GetComponentsInChildren<PresetWallSector>(),
            };

            if (!Application.isPlaying)
            {
                RebuildRoom(CreateFromEditorSetup());
            }
        }

        /// <summary>
        /// The diff must be computed first: UpdateRuntimeBlocksData replaces blocksRuntimeData,
        /// which the spawn helpers inside RebuildRoom read to decide neighbour state. Toggles are
        /// updated last so new roofs follow the room's current activation.
        /// </summary>
        public override void SetNewSize(int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks,
            bool animate)
        {
            RebuildRoom(UpdateRuntimeBlocksData(unlockedBlocks));
            base.SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
            
            UpdateActiveRoomToggles(IsActivated);
        }

        /// <summary>
        /// Applies a diff in a set order: removals come before additions because a changed block is
        /// both removed and re-added under the same coordinates. Each coordinate in RemovedBlocks
        /// must already have an entry in blocks, or the dictionary lookup throws. After all blocks
        /// are placed, walls are rebuilt from the full runtime data, the floor is committed, and
        /// the roof list is gathered again by tag.
        /// </summary>
        private void RebuildRoom(RoomDiff diff)
        {
        
            Debug.Log($"rebuilding {name}");
            
            // Without a room object there is nothing to parent or paint, so the diff is left
            // unapplied and isConstructed stays as it was.
            if (!RoomObject)
            {
                return;
            }

            foreach (RoomCoordinates blockCoords in diff.RemovedBlocks)
            {
                blocks[blockCoords].DestroyNowOrLater();
                blocks.Remove(blockCoords);
            }
                
            foreach (BlockRuntimeData data in diff.AddedBlocks)
            {
                GameObject go = new GameObject(data.blockCoords.ToString());
                go.transform.SetParent(blocksRoot, false);
                go.transform.localPosition = data.LocalPos;
                
                if (data.unlocked)
                {
                    Instantiate(floorCollider, go.transform);
                    PrepareFloor(data, data.blockCoords, diff.AnimationsEnabled);
                   

                    PrepareRoof(go);

                    // The block's cell sector starts at blockCoords times blockSize; for example,
                    // with blockSize 4, block (2,1) covers cells (8,4) to (11,7).
                    int blockSize = RoomConductor.RoomSetupDataInfo.blockSize;
                    RoomCoordinates sectorOrigin = new RoomCoordinates(data.blockCoords.x * blockSize,
                        data.blockCoords.y * blockSize);
                    
                    RoomCoordinates sectorSize = new RoomCoordinates(blockSize, blockSize);

                    // Opens the sector's cells only if they are currently reported locked, undoing
                    // the true that SpawnLockedBlock passes when this block was locked.
                    if (RoomConductor.IsSectorLocked(sectorOrigin, sectorSize))
                    {
                        RoomConductor.ChangeSectorAvailability(sectorOrigin, sectorSize, false);
                    }
                }
                else
                {
                    // Locked blocks get their locked prefab first, then an expand sign if they
                    // border unlocked space.
                    SpawnLockedBlock(data.blockCoords, go);                 
                    TrySpawnExpandSign(data.blockCoords, go);
                }
                
                blocks[data.blockCoords] = go;
            }
            
            // Walls are rebuilt from every block's runtime data, not only the diff, and are passed
            // a copy of the list.
            wallsBuilder.BuildWalls(blocksRoot, blocksRuntimeData.ToList(), diff.AnimationsEnabled);
            floorBuilder.Commit();

            Debug.Log("rebuilding roof...");
            // Collected after the new blocks exist so that UpdateActiveRoomToggles can hide or
            // show every roof part, including those just created.
            roofObjects = transform.FindDeepChildsWithTag(roomRoofTag).ToArray();
            Debug.Log($"{name} constructed!");
            isConstructed = true;
        }
        
        /// <summary>
        /// Play mode uses Destroy, which takes effect at the end of the frame; edit mode needs
        /// DestroyImmediate because deferred Destroy cannot run there. A fresh root matching the
        /// room object's position and rotation is then created, and the cached roof list is
        /// cleared.
        /// </summary>
        private void CleanupBlocksRoot()
        {
            var rootName = "_Blocks";
            
            blocksRoot = transform.Find(rootName);
            if (blocksRoot != null)
            {
                if (Application.isPlaying)
                {
                    Destroy(blocksRoot.gameObject);
                }
                else
                {
                    DestroyImmediate(blocksRoot.gameObject);
                }
            }

            blocksRoot = new GameObject(rootName).transform;
            blocksRoot.SetParent(transform, false);
            blocksRoot.position = RoomConductor.roomObject.transform.position;
            blocksRoot.rotation = RoomConductor.roomObject.transform.rotation;

            roofObjects = null;
        }

        /// <summary>
        /// Every position in MaxDimensions goes into the diff as added, unlocked only where
        /// blocksSetup names it; no RoomBlock is attached, so floor tiles fall back to the default
        /// sprite.
        /// </summary>
        private RoomDiff CreateFromEditorSetup()
        {
            RoomDiff diff = new RoomDiff();
            
            blocksRuntimeData = PrepareBlockRuntimeDatas(
                (coords, block) =>
                {
                    block.unlocked = blocksSetup.Any(
                        info => info.Coords == coords);

                    diff.AddedBlocks.Add(block);
                });

            return diff;
        }

        /// <summary>
        /// Loops x outer and y inner, so for MaxDimensions (3,2) the order is (0,0), (0,1), (1,0),
        /// (1,1), (2,0), (2,1). Each entry starts locked, and the callback may change it before the
        /// next one is made.
        /// </summary>
        private List<BlockRuntimeData> PrepareBlockRuntimeDatas(Action<RoomCoordinates, BlockRuntimeData> action)
        {
            List<BlockRuntimeData> result = new List<BlockRuntimeData>(MaxDimensions.x * MaxDimensions.y);
            
            for (int x = 0; x < MaxDimensions.x; x++)
            {
                for (int y = 0; y < MaxDimensions.y; y++)
                {
                    var coords = new RoomCoordinates(x, y);
                    BlockRuntimeData data = new BlockRuntimeData(coords, false, RoomConductor);
                    result.Add(data);
                    action(coords, data);
                }
            }

            return result;
        }

        /// <summary>
        /// The first call treats every block as added with no animation. Later calls enable
        /// animations and add only blocks whose unlocked state changed, each paired with a removal
        /// of the old object.
        /// </summary>
        private RoomDiff UpdateRuntimeBlocksData(List<RoomBlock> unlockedBlocks)
        {
            RoomDiff diff = new RoomDiff();

            List<BlockRuntimeData> newBlocks = PrepareBlockRuntimeDatas(
                (coords, block) =>
                {
                    // A block is unlocked only when a RoomBlock with matching coordinates exists;
                    // that RoomBlock is then attached for its floor sprites.
                    var loadedBlock = unlockedBlocks.FirstOrDefault(b => b.Coordinates == coords);
                    if (loadedBlock != null)
                    {
                        block.unlocked = true;
                        block.Block = loadedBlock;
                    }
                }
            );

            if (blocksRuntimeData == null)
            {
                blocksRuntimeData = newBlocks;
                diff.AddedBlocks.AddRange(newBlocks);
                return diff;
            }

            diff.AnimationsEnabled = true;
            
            foreach (var newBlock in newBlocks)
            {
                // Skips a block that was already queued as a locked neighbour of an earlier
                // changed block, so no coordinate is removed or added twice.
                if (diff.AddedBlocks.Contains(newBlock))
                {
                    continue;
                }
                var oldBlock = blocksRuntimeData.First(data => data.blockCoords == newBlock.blockCoords);

                if (oldBlock.unlocked == newBlock.unlocked)
                {
                    continue;
                    
                }
                
                diff.RemovedBlocks.Add(oldBlock.blockCoords);
                diff.AddedBlocks.Add(newBlock);
                
                // Locked in-range neighbours of a changed block are also rebuilt, so their near or
                // far prefab and expand sign match the new layout. For example, when block (1,0)
                // unlocks, any locked neighbour among (1,1), (2,0) and (0,0) is recreated.
                foreach (BlockSide siblingSide in SiblingBlocksSide)
                {
                    var siblingCoords = newBlock.blockCoords.GetNeighbour(siblingSide);
                    if (!siblingCoords.IsInConstraints(MaxDimensions))
                    {
                        continue;
                    }
                    var siblingBlock = newBlocks.FirstOrDefault(data => data.blockCoords == siblingCoords);
                    if (siblingBlock != null 
                        && !siblingBlock.unlocked
                        && !diff.AddedBlocks.Contains(siblingBlock))
                    {
                        diff.RemovedBlocks.Add(siblingBlock.blockCoords);
                        diff.AddedBlocks.Add(siblingBlock);
                    }
                }
            }
            
            // Assigned before RebuildRoom runs, because SpawnLockedBlock and TrySpawnExpandSign
            // look up neighbours in this list.
            blocksRuntimeData = newBlocks;
            return diff;
        }

        /// <summary>
        /// Passes true for the block's sector, the opposite of the false RebuildRoom passes when
        /// the block is unlocked. It then checks every BlockSide value, cast from 0 up to the
        /// enum's count, for an unlocked neighbour inside the room.
        /// </summary>
        private void SpawnLockedBlock(RoomCoordinates blockCoords, GameObject roomBlock)
        {
            int sidesCount = Enum.GetValues(typeof(BlockSide)).Length;
            int blockSize = RoomConductor.RoomSetupDataInfo.blockSize;

            RoomConductor.ChangeSectorAvailability(
                new RoomCoordinates(blockCoords.x * blockSize, blockCoords.y * blockSize),
                new RoomCoordinates(blockSize, blockSize),
                true);

            bool hasSiblingUnlockedNeighbour = false;

            for (int sideIdx = 0; sideIdx < sidesCount; ++sideIdx)
            {
                var siblingCoords = blockCoords.GetNeighbour((BlockSide)sideIdx);
                if (!siblingCoords.IsInConstraints(MaxDimensions))
                {
                    continue;
                }
                    
                if (blocksRuntimeData.Any(data => data.blockCoords == siblingCoords && data.unlocked))
                {
                    hasSiblingUnlockedNeighbour = true;
                    break;
                }
            }

            // Deterministic per block, so rebuilding gives the same variation and rotation: block
            // (2,3) gives 203.
            var varietyValue = blockCoords.x * 100 + blockCoords.y;

            // A missing variation leaves the block with no visual.
            GameObject prefab = hasSiblingUnlockedNeighbour
                ? roomPartLockedNearBlockPrefab.GetVariation(varietyValue)
                : roomPartLockedFarBlockPrefab.GetVariation(varietyValue);
            
            if (prefab != null)
            {
                var lockedBlock = Instantiate(prefab, roomBlock.transform);
                lockedBlock.SetNoSaveFlags();
                lockedBlock.transform.localRotation = CalculateRotationVariativity(varietyValue);
            }
        }

        /// <summary>
        /// In play mode signs appear only while the game is in main mode; in edit mode they always
        /// appear.
        /// </summary>
        private void TrySpawnExpandSign(RoomCoordinates blockCoords, GameObject roomBlock)
        {
            if (IsPlaying && !Game.IsInMainMode)
            {
                return;
            }

            var unlockedNeighbours = new List<BlockSide>();
            
            foreach (BlockSide siblingSide in SiblingBlocksSide)
            {
                var siblingCoords = blockCoords.GetNeighbour(siblingSide);
                if (!siblingCoords.IsInConstraints(MaxDimensions))
                {
                    continue;
                }
                    
                if (blocksRuntimeData.Any(data => data.blockCoords == siblingCoords && data.unlocked))
                {
                    unlockedNeighbours.Add(siblingSide);
                }
            }
                
            // Only locked blocks touching at least one unlocked cardinal neighbour get a sign;
            // those neighbour sides are passed to the cell.
            if (unlockedNeighbours.Any())
            {
                var unblockableCell = Instantiate(UnblockableCellPrefab);
                unblockableCell.transform.SetParent(roomBlock.transform, false);
                
                unblockableCell.Initialize(blockCoords, unlockedNeighbours);

                // Any expand request raised by the sign is handed to StartExpand.
                unblockableCell.ExpandRequested += StartExpand;
                unblockableCell.gameObject.SetNoSaveFlags();

                // Stored on the runtime entry so that StartExpand, the preview toggling and
                // ExpandEnded can find the sign later.
                blocksRuntimeData.First(data => data.blockCoords == blockCoords).UnblockableCell = unblockableCell;
                
                if (Application.isPlaying)
                {
                    // Signs begin without a preview in play mode; StartExpand shows the preview on
                    // the chosen block.
                    unblockableCell.ShowPreview(false);
                }
            }
        }

        /// <summary>
        /// Roofs are only spawned while playing, and always use variation 0.
        /// </summary>
        private void PrepareRoof(GameObject roomBlock)
        {
            if (EditorMode)
            {
                return;
            }
            
            var roofPrefab = roomPartRoofPrefabs.GetVariation(0);
            if (roofPrefab != null)
            {
                var roofRoomPart = Instantiate(roofPrefab);
                roofRoomPart.SetNoSaveFlags();
                roofRoomPart.transform.SetParent(roomBlock.transform, false);
            }
        }

        /// <summary>
        /// Paints tilesCountPerSide squared tiles, shifted by the block's offset in tiles: with 4
        /// tiles per side, block (1,2) has shift (4,8), so local tile (3,0) becomes (7,8). The
        /// sprite comes from the attached RoomBlock, or the default when there is none or it
        /// returns null. When animating, each tile is painted after its own random delay of up to
        /// 0.4 seconds.
        /// </summary>
        private void PrepareFloor(BlockRuntimeData data, RoomCoordinates blockCoords, bool animate)
        {
            int tilesCountPerSide = RoomConductor.RoomSetupDataInfo.FloorTilesCount;
            RoomCoordinates blockShift = blockCoords * tilesCountPerSide;
            
            for (int x = 0; x < tilesCountPerSide; ++x)
            {
                for (int y = 0; y < tilesCountPerSide; ++y)
                {
                    Sprite floorSprite = data.Block?.GetFloorSprite(new RoomCoordinates(x, y)) ?? defaultFloorSprite;
                    RoomCoordinates coords = new RoomCoordinates(x, y) + blockShift;
                    if (animate)
                    {
                        DOVirtual.DelayedCall(Random.value * 0.4f,
                            () => floorBuilder.PaintTile(coords, new Identifiable<Sprite>(floorSprite), true));
                    }
                    else
                    {
                        floorBuilder.PaintTile(coords, new Identifiable<Sprite>(floorSprite), false);
                    }
                }
            }
        }

        #region State public

        /// <summary>
        /// The overhead expand icons keep tracking their world position while the room is active or
        /// has expand level 0.
        /// </summary>
        public override void SetActiveState(bool state)
        {
            base.SetActiveState(state);

            UpdateActiveRoomToggles(IsActivated);

            if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
            {
                expandOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
            }

            if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
            {
                expandPendingOverheadIcon.icon.worldPositionProvider.enabled = IsActivated || expandLevel == 0;
            }
        }

        /// <summary>
        /// Expands at the first block, in x-then-y order, that carries an expand sign; if no block
        /// has one, First throws.
        /// </summary>
        public override void StartExpand()
        {
            var targetRuntimeBlockData = blocksRuntimeData.First(data => data.UnblockableCell != null);
            StartExpand(targetRuntimeBlockData.UnblockableCell.BlockCoords);
        }

        /// <summary>
        /// Filters for FindRoomBlockClosestToPosition; only Unlocked is used in the code shown.
        /// </summary>
        private enum FindRoomBlockMode
        {
            Any,
            LockedAny,
            LockedEdge,
            LockedSideOnly,
            Unlocked
        }

        /// <summary>
        /// Does nothing when the room is not active. If expansion is unavailable, or wall-mounted
        /// equipment touches the block's edges, it reports why and stops. The blocking equipment is
        /// deselected if selected and highlighted for five seconds. Otherwise control always
        /// reaches RequestStartExpand; the result of SendPrepareToExpandRequest only decides
        /// whether the chosen block's preview is shown and all the others are hidden.
        /// </summary>
        public void StartExpand(RoomCoordinates blockIdx)
        {
            if (!IsActivated)
            {
                return;
            }

            Debug.Log($"{expandAvailabilityState}");
            if (expandAvailabilityState == ExpandAvailabilityState.ExpandAvailable)
            {
                // The iterator is lazy; ToArray runs the edge checks once here so both the count
                // and the membership test use the same results.
                int[] wallBlockingEquipment = GetExpandBlockingWallEquipment(blockIdx).ToArray();
                if (wallBlockingEquipment.Length > 0)
                {
                    Debug.Log($"Expand is blocked by wall equipment! Count: {wallBlockingEquipment.Length}");
                    
                    // Deselect equipment if selected
                    int selectedId = RoomsPresenter.equipmentInteractionProvider.selectedEquipmentId;
                    if (selectedId != EquipmentData.InvalidId && wallBlockingEquipment.Contains(selectedId))
                    {
                        RoomsPresenter.equipmentInteractionProvider.DeselectEquipmentIfSelectedRequest(selectedId);
                    }

                    // Do wrong placement hightlight
                    foreach (int id in wallBlockingEquipment)
                    {
                        IEquipmentActor actor = RoomsPresenter.equipmentInteractionProvider.GetEquipmentActor(id);
                        
                        if (actor == null)
                            continue;
                        
                        actor.SetWrongPlacementHighlight(5f);
                    }
                    
                    SendOnCannotExpand(CannotExpandReason.BlockedByWallEquipment);
                    return;
                }
                else if (SendPrepareToExpandRequest())
                {
                    foreach (BlockRuntimeData data in blocksRuntimeData)
                    {
                        if (data.UnblockableCell != null)
                        {
                            data.UnblockableCell.ShowPreview(data.blockCoords == blockIdx);
                        }
                    }
                }
            }
            else
            {
                SendOnCannotExpand(CannotExpandReason.AvailableAtLevel);
                return;
            }

            RequestStartExpand(blockIdx.ToInt());
        }
        
        /// <summary>
        /// Moves the camera to the centre of the block being expanded and, on every path, returns
        /// true. With no CameraController or a negative index the camera is left as it is. With
        /// blockSize 4, block (2,1) is centred on cell (8,4) plus (2,2), which is (10,6). That cell
        /// is mapped to room-local space and then to world space.
        /// </summary>
        public override bool CheckForExpandStart(int blockIndex)
        {
                        
            var cam = Camera.main.GetComponent<CameraController>();
            if (cam == null || blockIndex < 0)
            {
                return true;
            }

            var blockSizeHalfShift = new RoomCoordinates(
                RoomConductor.RoomSetupDataInfo.blockSize / 2,
                RoomConductor.RoomSetupDataInfo.blockSize / 2);
            
            var focusedBlockCoords = RoomCoordinates.FromInt(blockIndex);
            
            Vector3 locallyCenterPos = RoomConductor.roomObject.transform.TransformPoint(
                     RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(
                     focusedBlockCoords *
                     RoomConductor.RoomSetupDataInfo.blockSize + blockSizeHalfShift));
            
            // The offset places the block at the HUD's left focus point instead of the screen
            // centre; the offset's y is applied to world z.
            Vector3 offset = cam.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointLeft025.anchorMin);
            
            cam.CenterCameraOn(new Vector3(locallyCenterPos.x + offset.x, 0, locallyCenterPos.z + offset.y));

            return true;
        }

        /// <summary>
        /// Every preview is hidden before the base class finishes the expansion.
        /// </summary>
        public override void ExpandEnded()
        {
            foreach (BlockRuntimeData runtimeData in blocksRuntimeData)
            {
                runtimeData.UnblockableCell?.ShowPreview(false);
            }
            
            base.ExpandEnded();
        }

        #endregion State public
        
        #region Room zone methods
        /// <summary>
        /// Only the whole-room zone is handled here, by picking a random cell in unlocked space and
        /// converting it to world space; every other zone goes to the base class.
        /// </summary>
        public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
        {
            if (zoneName != RoomZone.wholeRoom)
                return base.GenerateRandomPointInsideZone(zoneName, out position);
            
            RoomCoordinates roomCoords;
            if (GenerateRandomPointInsideUnlockedSpace(out roomCoords))
            {
                position = RoomConductor.roomObject.transform.TransformPoint(RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(roomCoords));
                return true;
            }
            
            position = Vector3.zero;
            return false;
        }
    
        /// <summary>
        /// The whole-room zone always exists in this view; other names are checked by the base
        /// class.
        /// </summary>
        public override bool HasZone(string destinationZoneName)
        {
            if (destinationZoneName != RoomZone.wholeRoom)
            {
                return base.HasZone(destinationZoneName);
            }

            return true;
        }
        
        /// <summary>
        /// Same as the world-space version, but returns the room-local position without applying
        /// the room object's transform.
        /// </summary>
        public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition)
        {
            if (zoneName == RoomZone.wholeRoom)
            {
                RoomCoordinates roomCoords;
                if (GenerateRandomPointInsideUnlockedSpace(out roomCoords))
                {
                    localPosition = RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(roomCoords);
                    return true;
                }
            
                localPosition = Vector3.zero;
                return false;
            }

            return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition);
        }
        
        /// <summary>
        /// The rotation is a random yaw about the world up axis, from 0 up to just under 360
        /// degrees.
        /// </summary>
        public override bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
        {
            if (zoneName != RoomZone.wholeRoom)
                return base.GenerateRandomPointInsideZone(zoneName, out position, out rotation);
            
            RoomCoordinates roomCoords;
            if (GenerateRandomPointInsideUnlockedSpace(out roomCoords))
            {
                position = RoomConductor.roomObject.transform.TransformPoint(RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(roomCoords));
                rotation = Quaternion.AngleAxis(Random.Range(0, 360.0f - Mathf.Epsilon), Vector3.up);
                return true;
            }
            
            position = Vector3.zero;
            rotation = Quaternion.identity;
            return false;
        }
        
        public override bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation)
        {
            if (zoneName != RoomZone.wholeRoom)
            {
                return base.GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out rotation);
            }

            RoomCoordinates roomCoords;
            if (GenerateRandomPointInsideUnlockedSpace(out roomCoords))
            {
                localPosition = RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(roomCoords);
                rotation = Quaternion.AngleAxis(Random.Range(0, 360.0f - Mathf.Epsilon), Vector3.up);
                return true;
            }
            
            localPosition = Vector3.zero;
            rotation = Quaternion.identity;
            return false;
        }

        /// <summary>
        /// Picks an unlocked block uniformly, then a cell inside it. Integer Random.Range excludes
        /// its maximum, so the offset runs from 0 to blockSize - 2; with blockSize 4 it is 0, 1 or
        /// 2. Fails with Zero when nothing has been built yet or no block is unlocked.
        /// </summary>
        private bool GenerateRandomPointInsideUnlockedSpace(out RoomCoordinates position)
        {
            var unlockedBlockRuntimeDatas = blocksRuntimeData?.Where(data => data.unlocked).ToArray();
            if (unlockedBlockRuntimeDatas != null && unlockedBlockRuntimeDatas.Length > 0)
            {
                var blockRuntimeData = unlockedBlockRuntimeDatas[Random.Range(0, unlockedBlockRuntimeDatas.Length)];
                
                position = new RoomCoordinates(
                    blockRuntimeData.blockCoords.x * RoomConductor.RoomSetupDataInfo.blockSize + Random.Range(0, RoomConductor.RoomSetupDataInfo.blockSize - 1),
                    blockRuntimeData.blockCoords.y * RoomConductor.RoomSetupDataInfo.blockSize + Random.Range(0, RoomConductor.RoomSetupDataInfo.blockSize - 1));
                return true;
            }
            
            position = RoomCoordinates.Zero;
            return false;
        }
        #endregion
        
        /// <summary>
        /// When the caller gives no start position, the search starts at the unlocked block nearest
        /// the camera's look-at point, offset so the equipment is centred on it. With blockSize 6,
        /// block (1,0) and an actor of size (2,2), the start is (6,0) + (3,3) - (1,1) = (8,2).
        /// Without a camera or unlocked block, the base search runs unchanged.
        /// </summary>
        public override EquipmentPlacement FindFreeSpaceForEquipment(IEquipmentActor actor,
            FindPlacementOptions placementOptions)
        {
            if (placementOptions.StartingSearchPosition.HasValue)
            {
                return base.FindFreeSpaceForEquipment(actor, placementOptions);
            }
            
            var cam = Camera.main.GetComponent<CameraController>();
            if (cam == null)
            {
                return base.FindFreeSpaceForEquipment(actor, placementOptions);
            }
            
            Vector3 lookAtPoint = cam.LookAtPoint;
            var block = FindRoomBlockClosestToPosition(lookAtPoint, FindRoomBlockMode.Unlocked);
            if (block == null)
            {
                return base.FindFreeSpaceForEquipment(actor, placementOptions);
            }
            
            RoomCoordinates actorSize = actor.size;
            
            var blockCoords = block.blockCoords;

            var blockCenter = new RoomCoordinates(
                RoomConductor.RoomSetupDataInfo.blockSize / 2,
                RoomConductor.RoomSetupDataInfo.blockSize / 2);
            
            placementOptions.StartingSearchPosition = new RoomCoordinates(blockCoords.x * RoomConductor.RoomSetupDataInfo.blockSize, blockCoords.y * RoomConductor.RoomSetupDataInfo.blockSize)
                                                      + blockCenter
                                                      - new RoomCoordinates(actorSize.x / 2, actorSize.y / 2);
            return base.FindFreeSpaceForEquipment(actor, placementOptions);
        }

        /// <summary>
        /// Roofs are hidden while the room is active and shown otherwise; the Unity bool test skips
        /// roof objects destroyed since they were collected.
        /// </summary>
        protected override void UpdateActiveRoomToggles(bool state)
        {
            base.UpdateActiveRoomToggles(state);
            
            if (roofObjects != null)
            {
                foreach (GameObject roofObject in roofObjects)
                {
                    if (roofObject)
                    {
                        roofObject.SetActive(!state);
                    }
                }
            }
        }

        /// <summary>
        /// With the defaults (multiplier 1, modulus 3), variety value 203 gives 203 % 3 = 2, so
        /// Rotation.Angles[2] is used. The final modulo by the array length keeps the index in
        /// range when the modulus is zero or larger than the array.
        /// </summary>
        private Quaternion CalculateRotationVariativity(int inputIndex)
        {
            if (rotationVariativityMultiplier > 0)
            {
                inputIndex *= rotationVariativityMultiplier;
            }
            if (rotationVariativityModulus > 0)
            {
                inputIndex %= rotationVariativityModulus;
            }
            return GalraLio.Utils.Rotation.Angles[inputIndex % GalraLio.Utils.Rotation.Angles.Length];
        }

        /// <summary>
        /// Converts a world point to floor-tile coordinates: one tile spans blockSize * cellSize /
        /// FloorTilesCount in room-local units. With blockSize 4, cellSize 1 and 2 tiles per side,
        /// a tile is 2 units, so local (4.2, y, 6.1) gives (2.1, 3.05) before
        /// RoomCoordinates.Round.
        /// </summary>
        public override RoomCoordinates GetFloorCoordinates(Vector3 worldPoint)
        {
                        
            float cellSize = RoomConductor.coordsMapper.cellSize;
            var setupInfo = RoomConductor.RoomSetupDataInfo;
            var tilesCountPerSide = setupInfo.FloorTilesCount;
            
            float cellRealSizeInWorld = (setupInfo.blockSize * cellSize) / tilesCountPerSide;
            
            Vector3 localPos = RoomObject.transform.InverseTransformPoint(worldPoint);
            
            return RoomCoordinates.Round(localPos.x / cellRealSizeInWorld, localPos.z / cellRealSizeInWorld);
        }

        /// <summary>
        /// Divides floor-tile coordinates by the tiles per block side; with 4 tiles, tile (9,3) is
        /// in block (2,0). Negative input gives InvalidPosition, because integer division would
        /// otherwise round toward zero into block 0.
        /// </summary>
        public override RoomCoordinates GetBlockIndex(RoomCoordinates coords)
        {
            if (coords.x < 0 || coords.y < 0)
            {
                return RoomCoordinates.InvalidPosition;
            }

            return new RoomCoordinates(
                coords.x / RoomConductor.RoomSetupDataInfo.FloorTilesCount,
                coords.y / RoomConductor.RoomSetupDataInfo.FloorTilesCount);
        }

        /// <summary>
        /// Returns the entry whose block centre is nearest the given world point among those
        /// matching the mode, or null if none match; on equal distances the earlier entry is kept.
        /// The two neighbour modes look only at neighbour state, not at the block's own state, and
        /// differ in whether every BlockSide value or only the four cardinal sides are checked.
        /// </summary>
        private BlockRuntimeData FindRoomBlockClosestToPosition(Vector3 worldPosition, FindRoomBlockMode findMode)
        {
            float minDistance = float.MaxValue;
            BlockRuntimeData roomBlock = null;
            int sideCount = Enum.GetValues(typeof(BlockSide)).Length;

            foreach (BlockRuntimeData data in blocksRuntimeData)
            {
                var matches = false;
                switch (findMode)
                {
                    case FindRoomBlockMode.Any:
                        {
                            matches = true;
                            break;
                        }
                    case FindRoomBlockMode.LockedAny:
                        {
                            if (!data.unlocked)
                            {
                                matches = true;
                            }
                            break;
                        }
                    case FindRoomBlockMode.LockedEdge:
                        {
                            for (int sideIdx = 0; sideIdx < sideCount; ++sideIdx)
                            {
                                var siblingCoords = data.blockCoords.GetNeighbour((BlockSide)sideIdx);
                                if (!siblingCoords.IsInConstraints(MaxDimensions))
                                {
                                    continue;
                                }
                    
                                if (blocksRuntimeData.First(dataToFind => dataToFind.blockCoords == siblingCoords).unlocked)
                                {
                                    matches = true;
                                    break;
                                }
                            }
                            break;
                        }
                    case FindRoomBlockMode.LockedSideOnly:
                        {
                            for (int sideIdx = 0; sideIdx < SiblingBlocksSide.Length; ++sideIdx)
                            {
                                var siblingCoords = data.blockCoords.GetNeighbour(SiblingBlocksSide[sideIdx]);
                                if (!siblingCoords.IsInConstraints(MaxDimensions))
                                {
                                    continue;
                                }
                    
                                if (blocksRuntimeData.First(dataToFind => dataToFind.blockCoords == siblingCoords).unlocked)
                                {
                                    matches = true;
                                    break;
                                }
                            }
                            break;
                        }
                    case FindRoomBlockMode.Unlocked:
                        {
                            if (data.unlocked)
                            {
                                matches = true;
                            }
                            break;
                        }
                }

                if (matches)
                {
                    Vector3 blockCenter = data.CenterWorldPosition;

                    float distance = Vector3.Distance(blockCenter, worldPosition);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        roomBlock = data;
                    }
                }
            }

            return roomBlock;
        }

        /// <summary>
        /// Lazily yields ids of wall-mounted equipment in this room whose placement lies along one
        /// of the block's edges, picked by heading. With origin (4,0) and blockSize 4, heading 0
        /// matches position y 4 with x from 3 to 8. Headings 2 and 3 instead compare position plus
        /// oriented size against the cell just before the origin. Yields nothing if the block's
        /// origin is invalid; First throws if the coordinates are not in the runtime data.
        /// </summary>
        private IEnumerable<int> GetExpandBlockingWallEquipment(RoomCoordinates coords)
        {
            RoomCoordinates blockOriginCoords = blocksRuntimeData.First(data => data.blockCoords == coords).OriginCoords;
            if (!blockOriginCoords.IsValid)
                yield break;
            
            int blockSize = RoomConductor.RoomSetupDataInfo.blockSize;

            foreach (IEquipmentActor actor in RoomsPresenter.equipmentInteractionProvider.Equipment.Values)
            {
                if (actor.equipmentInfo.roomName.ToString() != RoomName || !actor.wallMounted)
                    continue;
                
                EquipmentPlacement placement = actor.placement;
                RoomCoordinates orientedSize = actor.orientedSize;

                switch (placement.Heading)
                {
                    case 0:
                    {
                        if (placement.Position.y == blockOriginCoords.y + blockSize
                            && placement.Position.x >= blockOriginCoords.x - 1
                            && placement.Position.x <= blockOriginCoords.x + blockSize)
                        {
                            yield return actor.id;
                        }
                        break;
                    }

                    case 1:
                    {
                        if (placement.Position.x == blockOriginCoords.x + blockSize
                            && placement.Position.y >= blockOriginCoords.y - 1
                            && placement.Position.y <= blockOriginCoords.y + blockSize) 
                        {
                            yield return actor.id;
                        }
                        break;
                    }

                    case 2:
                    {
                        if (placement.Position.y + orientedSize.y == blockOriginCoords.y - 1
                            && placement.Position.x >= blockOriginCoords.x - 1
                            && placement.Position.x <= blockOriginCoords.x + blockSize)
                        {
                            yield return actor.id;
                        }
                        break;
                    }

                    case 3:
                    {
                        if (placement.Position.x + orientedSize.x == blockOriginCoords.x - 1
                            && placement.Position.y >= blockOriginCoords.y - 1
                            && placement.Position.y <= blockOriginCoords.y + blockSize) 
                        {
                            yield return actor.id;
                        }
                        break;
                    }
                }
            }
        }
    }
}
