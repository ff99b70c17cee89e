/*
 * Keeps the room's cell-grid bookkeeping for equipment placement and answers where equipment may
 * go and where actors can stand. Three bit maps sized to the room's maximum size track floor cells
 * taken by equipment, wall cells taken by wall-mounted items, and locked cells. Placement queries
 * read all three, while only the add and remove methods change the two occupancy maps. A caller
 * checks a candidate with CheckOccupationMap, commits it with AddEquipmentToOccupationMap and
 * keeps the returned PlacementResult, which RemoveEquipmentFromOccupationMap later needs to clear
 * the same cells. Search methods spiral outward from a start cell inside the current size, and
 * named zones supply local points that are turned into world points through the component's
 * transform.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.RenderHelpers;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using MathHelpers;
using UnityEngine;
using Math = System.Math;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// Runs in edit mode too, so Awake and Start also fire in the editor; Start hides the grid only
    /// during play.
    /// </summary>
    [AddComponentMenu("Kingdom/View/Rooms/Room Conductor")]
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public class RoomConductor : MonoBehaviour
    {
        /// <summary>
        /// Holds the initial and maximum room sizes in cells; Awake replaces a null value with a
        /// default instance.
        /// </summary>
        [SerializeField] private RoomSetupData roomSetupData = new RoomSetupData();

        /// <summary>
        /// Also the root searched for the DrawGrid and for equipment actors.
        /// </summary>
        [Tooltip("Optional. If None - GameObject on which RoomConductor is placed will be used.")]
        public GameObject roomObject;

        /// <summary>
        /// Supplies cellSize, which turns cell counts into local units for the grid and for
        /// whole-room zone points.
        /// </summary>
        public CoordsMapper coordsMapper;

        /// <summary>
        /// Zone names may repeat: the random-point methods pick among all zones sharing a name,
        /// while the center lookups use only the first.
        /// </summary>
        [ReorderableList]
        public RoomZone[] zones;

        /// <summary>
        /// Current playable size in cells. It starts at the initial size and changes only through
        /// SetCurrentSize, while every map stays at the maximum size.
        /// </summary>
        private RoomCoordinates currentSize;
        private DrawGrid drawGrid;
        /// <summary>
        /// Floor cells taken by equipment; a set bit means occupied.
        /// </summary>
        private OccupationBitMap occupationMap;
        /// <summary>
        /// Wall cells taken by wall-mounted equipment, including each item's margin.
        /// </summary>
        private OccupationBitMap wallOccupationMap;
        /// <summary>
        /// A set bit here marks a locked cell: ChangeSectorAvailability writes isLocked directly,
        /// and every check treats a set bit as blocking.
        /// </summary>
        private OccupationBitMap unlockedCellsMap;

        /// <summary>
        /// True only when the grid exists, its object is active in the hierarchy and the component
        /// itself is enabled.
        /// </summary>
        public bool GridActive => drawGrid != null && drawGrid.gameObject.activeInHierarchy && drawGrid.enabled;
        public Color GridColor => drawGrid != null ? drawGrid.color : Color.white;

        public RoomCoordinates RoomSize => currentSize;
        public IRoomSetupDataInfo RoomSetupDataInfo => roomSetupData;
        
        /// <summary>
        /// Resolves the room object and grid first because Start and the grid methods rely on them.
        /// It then allocates all three maps at the maximum size, so a later SetCurrentSize only
        /// moves the playable bounds inside them.
        /// </summary>
        [UsedImplicitly]
        private void Awake()
        {
            if (roomObject == null)
                roomObject = gameObject;
            if (drawGrid == null)
                drawGrid = roomObject.GetComponentInChildren<DrawGrid>();
            coordsMapper.Update(true);

            if (roomSetupData == null)
                roomSetupData = new RoomSetupData();

            currentSize = RoomSetupDataInfo.initialSizeInCells;
            var maxSize = RoomSetupDataInfo.maxSizeInCells;
            occupationMap = new OccupationBitMap(maxSize.x, maxSize.y);
#pragma warning disable 618
            wallOccupationMap = new OccupationBitMap(maxSize.x, maxSize.y);
#pragma warning restore 618
            unlockedCellsMap = new OccupationBitMap(maxSize.x, maxSize.y);
        }

        [UsedImplicitly]
        private void Start()
        {
            if (drawGrid != null)
            {
                if (Application.isPlaying)
                    drawGrid.gameObject.SetActive(false);
            }
            
            // The true argument includes inactive children, so actors disabled in the scene are
            // found and switched on.
            var actors = roomObject.GetComponentsInChildren<IEquipmentActor>(true);
            if (actors != null)
            {
                foreach (var actor in actors)
                {
                    actor.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Changes only the playable bounds and the drawn grid; the maps keep their size.
        /// </summary>
        public void SetCurrentSize(RoomCoordinates size)
        {
            currentSize = size;
            UpdateGrid();
        }

        /// <summary>
        /// Commits an actor's footprint without bounds or lock checks, which live in
        /// CheckOccupationMap. Both collision tests run before either map is written, so an Invalid
        /// result leaves both maps untouched. The returned result records the exact rectangles
        /// written, so the same cells can be cleared later.
        /// </summary>
        public PlacementResult AddEquipmentToOccupationMap(IEquipmentActor actor)
        {
            var floorPosition = actor.placement.Position;
            var floorSize = actor.orientedSize;
            var floorOccupation = actor.occupiesFloorSpace;
            var wallOccupation = actor.wallMounted;

            if (!floorOccupation && !wallOccupation)
                return new PlacementResult(PlacementResult.OccupationState.NoOccupation);

            if (floorOccupation && occupationMap.IsAnyOccupied(floorPosition.x, floorPosition.y, floorSize.x, floorSize.y))
                return new PlacementResult(PlacementResult.OccupationState.Invalid);

            // The wall rectangle includes the margin, so neighbouring wall items keep that
            // spacing.
            var wallPosition = actor.wallPositionWithMargin;
            var wallSize = actor.orientedWallSizeWithMargin;

            if (wallOccupation && wallOccupationMap.IsAnyOccupied(wallPosition.x, wallPosition.y, wallSize.x, wallSize.y))
                return new PlacementResult(PlacementResult.OccupationState.Invalid);

            RoomCoordinates floorOccupationPosition, floorOccupationSize;
            if (floorOccupation)
            {
                floorOccupationPosition = floorPosition;
                floorOccupationSize = floorSize;
                occupationMap.Set(floorPosition.x, floorPosition.y, floorSize.x, floorSize.y, true);
            }
            else
            {
                // Zero marks an unused surface; RemoveEquipmentFromOccupationMap reads only the
                // rectangles that match the state.
                floorOccupationPosition = RoomCoordinates.Zero;
                floorOccupationSize = RoomCoordinates.Zero;
            }
            
            RoomCoordinates wallOccupationPosition, wallOccupationSize;
            if (wallOccupation)
            {
                wallOccupationPosition = wallPosition;
                wallOccupationSize = wallSize;
                wallOccupationMap.Set(wallOccupationPosition.x, wallOccupationPosition.y, wallOccupationSize.x, wallOccupationSize.y, true);
            }
            else
            {
                wallOccupationPosition = RoomCoordinates.Zero;
                wallOccupationSize = RoomCoordinates.Zero;
            }

            // Both surfaces give OccupiesFloorAndWall and floor alone gives OccupiesFloor; the
            // only case left here is wall alone.
            return new PlacementResult(floorOccupation && wallOccupation ? PlacementResult.OccupationState.OccupiesFloorAndWall
                    : floorOccupation ? PlacementResult.OccupationState.OccupiesFloor
                    : PlacementResult.OccupationState.OccupiesWall,
                floorOccupationPosition, floorOccupationSize, wallOccupationPosition, wallOccupationSize);
        }

        /// <summary>
        /// Clears the rectangles stored in the result rather than re-reading the actor, so it stays
        /// correct even if the actor moved or turned after being added. Invalid and NoOccupation
        /// results clear nothing. The result is then reset to NoOccupation, so a second call also
        /// clears nothing.
        /// </summary>
        public void RemoveEquipmentFromOccupationMap(ref PlacementResult placementResult)
        {
            if (placementResult.State == PlacementResult.OccupationState.OccupiesFloor
                || placementResult.State == PlacementResult.OccupationState.OccupiesFloorAndWall)
            {
                var position = placementResult.OccupationMapPosition;
                var size = placementResult.OccupationMapOrientedSize;
                occupationMap.Set(position.x, position.y, size.x, size.y, false);
            }
            
            if (placementResult.State == PlacementResult.OccupationState.OccupiesWall
                || placementResult.State == PlacementResult.OccupationState.OccupiesFloorAndWall)
            {
                var position = placementResult.WallOccupationMapPosition;
                var size = placementResult.WallOccupationMapOrientedSize;
                wallOccupationMap.Set(position.x, position.y, size.x, size.y, false);
            }
            placementResult = new PlacementResult(PlacementResult.OccupationState.NoOccupation);
        }
        
        /// <summary>
        /// Runs the same tests as AddEquipmentToOccupationMap without writing. With
        /// alsoCheckConstraints, the footprint must first lie within currentSize and avoid locked
        /// cells, so even an actor that occupies nothing is Invalid when out of place. The result
        /// carries only a state, so it cannot stand in for the result of
        /// AddEquipmentToOccupationMap.
        /// </summary>
        public PlacementResult CheckOccupationMap(IEquipmentActor actor, bool alsoCheckConstraints = true)
        {
            var floorPosition = actor.placement.Position;
            var floorSize = actor.orientedSize;
            var floorOccupation = actor.occupiesFloorSpace;
            var wallOccupation = actor.wallMounted;

            if (alsoCheckConstraints && !floorPosition.IsInConstraints(floorSize, currentSize))
                return new PlacementResult(PlacementResult.OccupationState.Invalid);

            if (alsoCheckConstraints && !CheckUnlockedCellsMap(floorPosition, floorSize))
                return new PlacementResult(PlacementResult.OccupationState.Invalid);
            
            if (!floorOccupation && !wallOccupation)
                return new PlacementResult(PlacementResult.OccupationState.NoOccupation);

            if (floorOccupation && occupationMap.IsAnyOccupied(floorPosition.x, floorPosition.y, floorSize.x, floorSize.y))
                return new PlacementResult(PlacementResult.OccupationState.Invalid);

            var wallPosition = actor.wallPositionWithMargin;
            var wallSize = actor.orientedWallSizeWithMargin;

            if (wallOccupation && wallOccupationMap.IsAnyOccupied(wallPosition.x, wallPosition.y, wallSize.x, wallSize.y))
                return new PlacementResult(PlacementResult.OccupationState.Invalid);

            return new PlacementResult(floorOccupation && wallOccupation ? PlacementResult.OccupationState.OccupiesFloorAndWall
                : floorOccupation ? PlacementResult.OccupationState.OccupiesFloor
                : PlacementResult.OccupationState.OccupiesWall);
        }

        /// <summary>
        /// Resizes the lock map if maxSizeInCells changed since Awake, then clears every bit so no
        /// cell is locked.
        /// </summary>
        public void ResetUnlockedCellsMap()
        {
            var maxSize = RoomSetupDataInfo.maxSizeInCells;
            if (unlockedCellsMap.sizeX != maxSize.x || unlockedCellsMap.sizeY != maxSize.y)
            {
                unlockedCellsMap.Resize(maxSize.x, maxSize.y);
            }
            unlockedCellsMap.Reset(false);
        }

        /// <summary>
        /// isLocked true sets the rectangle's bits, which locks the cells; false clears them.
        /// </summary>
        public void ChangeSectorAvailability(RoomCoordinates origin, RoomCoordinates size, bool isLocked)
        {
            unlockedCellsMap.Set(origin.x, origin.y, size.x, size.y, isLocked);
        }
        
        /// <summary>
        /// True when no cell in the rectangle is locked.
        /// </summary>
        public bool CheckUnlockedCellsMap(RoomCoordinates origin, RoomCoordinates orientedSize)
        {
            return !unlockedCellsMap.IsAnyOccupied(origin.x, origin.y, orientedSize.x, orientedSize.y);
        }

        /// <summary>
        /// True only when every cell in the rectangle is locked; a partly locked rectangle is
        /// neither locked here nor unlocked for CheckUnlockedCellsMap.
        /// </summary>
        public bool IsSectorLocked(RoomCoordinates origin, RoomCoordinates orientedSize)
        {
            return unlockedCellsMap.IsAllOccupied(origin.x, origin.y, orientedSize.x, orientedSize.y);
        }

        /// <summary>
        /// Looks for the free floor position nearest the start cell. Each candidate must fit inside
        /// currentSize and avoid locked cells, and it must also avoid occupied cells unless
        /// NoObjectsCollisions is set. Returns EquipmentPlacement.Invalid when the size is invalid
        /// or nothing fits.
        /// </summary>
        public EquipmentPlacement FindFreeSpace(RoomCoordinates size, FindPlacementOptions placementOptions)
        {
            if (!size.IsValidSize)
                return EquipmentPlacement.Invalid;

            // Clamps the requested start into 0 to currentSize - 1 on each axis; with no start
            // given, the search begins at the origin.
            var startingPos = placementOptions.StartingSearchPosition.HasValue ?
                new RoomCoordinates(Math.Max(0, Math.Min(currentSize.x - 1, placementOptions.StartingSearchPosition.Value.x)), Math.Max(0, Math.Min(currentSize.y - 1, placementOptions.StartingSearchPosition.Value.y))) :
                RoomCoordinates.Zero;
            
            // The spiral extent is twice the larger distance to an edge, so offsets from the start
            // reach every cell. Example: width 10 and start x 3 give max(7, 3) * 2 = 14.
            var x = Math.Max(currentSize.x - startingPos.x, startingPos.x) * 2;
            var y = Math.Max(currentSize.y - startingPos.y, startingPos.y) * 2;

            var result = EquipmentPlacement.Invalid;
            var distance = float.MaxValue;
            foreach (var offset in Spiral2DIterator.Iterate(x, y))
            {
                var coord = EquipmentPlacement.Invalid;

                var pos = new RoomCoordinates(offset.x + startingPos.x, offset.y + startingPos.y);
                // Offsets to the left of or below the start can give positions that fail IsValid;
                // these are skipped.
                if (!pos.IsValid)
                    continue;

                // With rotation allowed, heading 0 is tried first with the unrotated size. With
                // NoRotate, only an even InitialHeading uses the unrotated size, and the result
                // keeps that heading.
                if (!placementOptions.NoRotate || placementOptions.InitialHeading % 2 == 0)
                {
                    if (pos.x + size.x <= currentSize.x && pos.y + size.y <= currentSize.y
                                                        // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                                                        && (placementOptions.NoObjectsCollisions ||
                                                            !occupationMap.IsAnyOccupied(pos.x, pos.y, size.x, size.y))
                                                        && !unlockedCellsMap.IsAnyOccupied(pos.x, pos.y, size.x, size.y))
                    {
                        coord = new EquipmentPlacement(pos, !placementOptions.NoRotate ? 0 : placementOptions.InitialHeading);
                    }
                }
                // The rotated footprint is tried only if the first attempt failed. With NoRotate
                // it is used exactly when InitialHeading is odd.
                if (!coord.IsValid())
                {
                    // Check no rotation is possible, therefore we need a non-square shape to rotate.
                    if (placementOptions.NoRotate ? placementOptions.InitialHeading % 2 != 0 : size.x != size.y)
                    {
                        var sizeRotated = size.SizeRotated;
                        if (pos.x + sizeRotated.x <= currentSize.x && pos.y + sizeRotated.y <= currentSize.y
                            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                            && (placementOptions.NoObjectsCollisions || !occupationMap.IsAnyOccupied(pos.x, pos.y, sizeRotated.x, sizeRotated.y))
                            && !unlockedCellsMap.IsAnyOccupied(pos.x, pos.y, sizeRotated.x, sizeRotated.y))
                        {
                            // With rotation allowed, a rotated fit gets heading 1; with NoRotate
                            // it keeps InitialHeading.
                            coord = new EquipmentPlacement(pos, !placementOptions.NoRotate ? 1 : placementOptions.InitialHeading);
                        }
                    }
                }
                
                if (!coord.IsValid())
                    continue;

                // Keeps the nearest fitting candidate, and <= lets a later candidate at equal
                // distance replace it. The loop ends at the first fitting candidate farther than
                // the best one; candidates that do not fit never end it.
                var currentDistance = RoomCoordinates.Distance(startingPos, coord.Position);
                if (!result.IsValid() || currentDistance <= distance)
                {
                    result = coord;
                    distance = currentDistance;
                }
                else
                    break;
            }

            return result;
        }

#pragma warning disable CS1591, CS0618
        /// <summary>
        /// Returns the first position in spiral order, with no distance comparison, where a
        /// wall-mounted item fits under some heading. For each heading, the floor footprint must
        /// fit in currentSize and the margin-padded wall rectangle must be free on the wall map.
        /// The floor must be free when occupiesFloorSpace is set, and the wall cells must not be
        /// locked. The strip just behind the wall edge must be locked along its whole length, or
        /// lie outside the room.
        /// </summary>
        public EquipmentPlacement FindFreeSpaceOnWall(RoomCoordinates size, RoomCoordinates wallSize, RoomCoordinates wallSizeWithMargin, FindPlacementOptions placementOptions, bool occupiesFloorSpace)
#pragma warning restore CS1591, CS0618
        {
            if (!size.IsValidSize)
                return EquipmentPlacement.Invalid;

            // Half the margin added along the wall's length, so the margin rectangle starts pad
            // cells before the item. Example: wall width 2 and margin width 4 give pad 1, which
            // checks 4 cells starting at pos.x - 1.
            var pad = (wallSizeWithMargin.x - wallSize.x) / 2;
            var rotatedSize = size.SizeRotated;
            var rotatedWallSize = wallSize.SizeRotated;
            var rotatedWallSizeWithMargin = wallSizeWithMargin.SizeRotated;

            var startingPos = placementOptions.StartingSearchPosition.HasValue ?
                new RoomCoordinates(Math.Max(0, Math.Min(currentSize.x - 1, placementOptions.StartingSearchPosition.Value.x)), Math.Max(0, Math.Min(currentSize.y - 1, placementOptions.StartingSearchPosition.Value.y))) :
                RoomCoordinates.Zero;
            
            var x = Math.Max(currentSize.x - startingPos.x, startingPos.x) * 2;
            var y = Math.Max(currentSize.y - startingPos.y, startingPos.y) * 2;

            foreach (var result2d in Spiral2DIterator.Iterate(x, y))
            {
                var pos = new RoomCoordinates(result2d.x + startingPos.x, result2d.y + startingPos.y);
                if (!pos.IsValid)
                    continue;

                // All four headings are tried at every position before the spiral moves on.
                for (var rotation = 0; rotation < 4; rotation++)
                {
                    // rotation stays below 4, so rotation % 4 equals rotation; InitialHeading 3
                    // tries headings 3, 0, 1 and 2 in that order.
                    var heading = (placementOptions.InitialHeading + rotation % 4) % 4;
                    switch (heading)
                    {
                        // Heading 0 puts the wall on the low-y edge, so row pos.y - 1 across the
                        // wall width must be locked, unless the item sits on row 0.
                        case 0:
                            if (pos.x + size.x <= currentSize.x && pos.y + size.y <= currentSize.y
                                // ReSharper disable PossiblyImpureMethodCallOnReadonlyVariable
                                                                && (placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(pos.x - pad, pos.y, wallSizeWithMargin.x, wallSizeWithMargin.y))
                                                                && (placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(pos.x, pos.y, size.x, size.y))
                                                                && !unlockedCellsMap.IsAnyOccupied(pos.x, pos.y, wallSize.x, wallSize.y)
                                                                && (pos.y == 0 || 
                                                                    unlockedCellsMap.IsAllOccupied(pos.x, pos.y - 1, wallSize.x, 1)))
                            {
                                return new EquipmentPlacement(pos.x, pos.y, heading);
                            }
                            break;
                        // Heading 1 uses rotated sizes and puts the wall on the low-x edge. Column
                        // pos.x - 1 must be locked unless pos.x is 0, and the margin pad runs
                        // along y.
                        case 1:
                            if (pos.x + rotatedSize.x <= currentSize.x && pos.y + rotatedSize.y <= currentSize.y
                                // ReSharper disable PossiblyImpureMethodCallOnReadonlyVariable
                                                             && (placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(pos.x, pos.y - pad, rotatedWallSizeWithMargin.x, rotatedWallSizeWithMargin.y))
                                                             && (placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(pos.x, pos.y, rotatedSize.x, rotatedSize.y))
                                                             && !unlockedCellsMap.IsAnyOccupied(pos.x, pos.y, rotatedWallSize.x, rotatedWallSize.y)
                                                             && (pos.x == 0 || 
                                                                 unlockedCellsMap.IsAllOccupied(pos.x - 1, pos.y, 1, rotatedWallSize.y)))
                            {
                                return new EquipmentPlacement(pos.x, pos.y, heading);
                            }
                            break;
                        case 2:
                            // Heading 2 puts the wall in the last wallSize.y rows of the
                            // footprint. Example: size.y 3, wallSize.y 1 and pos.y 4 give wallRow
                            // 6, so row 7 must be locked or lie at or beyond currentSize.y.
                            var wallRow = pos.y + (size.y - wallSize.y);
                            if (pos.x + size.x <= currentSize.x && pos.y + size.y <= currentSize.y
                                // ReSharper disable PossiblyImpureMethodCallOnReadonlyVariable
                                                                && (placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(pos.x - pad, pos.y, wallSizeWithMargin.x, wallSizeWithMargin.y))
                                                                && (placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(pos.x, pos.y, size.x, size.y))
                                                                && !unlockedCellsMap.IsAnyOccupied(pos.x, wallRow, wallSize.x, wallSize.y)
                                                                && (wallRow + 1 >= currentSize.y || 
                                                                    unlockedCellsMap.IsAllOccupied(pos.x, wallRow + 1, wallSize.x, 1)))
                            {
                                return new EquipmentPlacement(pos.x, pos.y, heading);
                            }
                            break;
                        case 3:
                            // Heading 3 mirrors heading 2 along x: the wall takes the last rotated
                            // columns of the footprint, and the column after them must be locked
                            // or lie outside the room.
                            var wallColumn = pos.x + (rotatedSize.x - rotatedWallSize.x);
                            if (pos.x + rotatedSize.x <= currentSize.x && pos.y + rotatedSize.y <= currentSize.y
                                // ReSharper disable PossiblyImpureMethodCallOnReadonlyVariable
                                                             && (placementOptions.NoObjectsCollisions || !wallOccupationMap.IsAnyOccupied(pos.x, pos.y - pad, rotatedWallSizeWithMargin.x, rotatedWallSizeWithMargin.y))
                                                             && (placementOptions.NoObjectsCollisions || !occupiesFloorSpace || !occupationMap.IsAnyOccupied(pos.x, pos.y, rotatedSize.x, rotatedSize.y))
                                                             && !unlockedCellsMap.IsAnyOccupied(wallColumn, pos.y, rotatedWallSize.x, rotatedWallSize.y)
                                                             && (wallColumn + 1 >= currentSize.x || 
                                                                 unlockedCellsMap.IsAllOccupied(wallColumn + 1, pos.y, 1, rotatedWallSize.y)))
                            {
                                return new EquipmentPlacement(pos.x, pos.y, heading);
                            }
                            break;
                            
                    }
                }
            }

            return EquipmentPlacement.Invalid;
        }
        
        /// <summary>
        /// Does nothing when no DrawGrid was found under the room object.
        /// </summary>
        public void AnimateGrid(Color fromColor, Color toColor, float time)
        {
            drawGrid?.Animate(fromColor, toColor, time);
        }

        public void SetGridColor(Color color)
        {
            drawGrid?.SetColor(color);
        }

        /// <summary>
        /// Uses the first zone with the name, placing its x/y position on the local x/z plane and
        /// ignoring its height. Only when no zone matches does "_room" give the center of the room
        /// floor, so a zone actually named "_room" takes precedence. Example: cellSize 1 and size
        /// 10 by 8 give local (5, 0, 4) before TransformPoint.
        /// </summary>
        public bool GetZoneCenter(string zoneName, out Vector3 position)
        {
            foreach (var z in zones.Where(_ => _.name == zoneName))
            {
                var p = z.position;
                position = transform.TransformPoint(new Vector3(p.x, 0, p.y)); 
                return true;
            }

            if (zoneName == RoomZone.wholeRoom)
            {
                position = transform.TransformPoint(new Vector3(coordsMapper.cellSize * currentSize.x * 0.5f, 0, coordsMapper.cellSize * currentSize.y * 0.5f));
                return true;
            }

            position = default(Vector3);
            return false;
        }

        /// <summary>
        /// Same lookup as GetZoneCenter, but it returns the local point without TransformPoint.
        /// </summary>
        public bool GetZoneCenterLocal(string zoneName, out Vector3 position)
        {
            var zone = zones.FirstOrDefault(_ => _.name == zoneName);
            if (zone != null)
            {
                var p = zone.position;
                position = new Vector3(p.x, 0, p.y);
                return true;
            }
            if (zoneName == RoomZone.wholeRoom)
            {
                position = new Vector3(coordsMapper.cellSize * currentSize.x * 0.5f, 0, coordsMapper.cellSize * currentSize.y * 0.5f);
                return true;
            }

            position = default(Vector3);
            return false;
        }

        /// <summary>
        /// Picks one of the zones sharing the name through the Random extension and turns its
        /// point, height included, into a world point. For "_room" it picks a point on the floor at
        /// height 0 within the current size.
        /// </summary>
        public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
        {
            var arr = zones.Where(_ => _.name == zoneName).ToArray();
            var len = arr.Length;
            if (len > 0)
            {
                var z = arr.Random();
                position = transform.TransformPoint(z.GenerateRandomPointInsideZone());
                return true;
            }

            if (zoneName == RoomZone.wholeRoom)
            {
                position = transform.TransformPoint(new Vector3(Random.Range(0, coordsMapper.cellSize * currentSize.x), 0, Random.Range(0, coordsMapper.cellSize * currentSize.y)));
                return true;
            }

            position = default(Vector3);
            return false;
        }

        public bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition)
        {
            var arr = zones.Where(_ => _.name == zoneName).ToArray();
            var len = arr.Length;
            if (len > 0)
            {
                // The integer Random.Range excludes its upper bound, so indices 0 to len - 1 can
                // be drawn.
                var z = len > 1 ? arr.ElementAt(Random.Range(0, len)) : arr.First();
                localPosition = z.GenerateRandomPointInsideZone();
                return true;
            }

            if (zoneName == RoomZone.wholeRoom)
            {
                localPosition = new Vector3(Random.Range(0, coordsMapper.cellSize * currentSize.x), 0, Random.Range(0, coordsMapper.cellSize * currentSize.y));
                return true;
            }

            localPosition = default(Vector3);
            return false;
        }

        /// <summary>
        /// Also returns a yaw around the up axis, taken from the zone's heading and its
        /// randomization; for "_room" the yaw is random in [0, 360).
        /// </summary>
        public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
        {
            var arr = zones.Where(_ => _.name == zoneName).ToArray();
            var len = arr.Length;
            if (len > 0)
            {
                var z = len > 1 ? arr.ElementAt(Random.Range(0, len)) : arr.First();
                var point = z.GenerateRandomPointInsideZone(out var heading);
                rotation = Quaternion.AngleAxis(heading, Vector3.up);
                position = transform.TransformPoint(point);
                return true;
            }

            if (zoneName == RoomZone.wholeRoom)
            {
                position = transform.TransformPoint(new Vector3(Random.Range(0, coordsMapper.cellSize * currentSize.x), 0, Random.Range(0, coordsMapper.cellSize * currentSize.y)));
                rotation = Quaternion.AngleAxis(Random.Range(0f, 360 - Mathf.Epsilon), Vector3.up);
                return true;
            }

            position = default(Vector3);
            rotation = default(Quaternion);
            return false;
        }

        /// <summary>
        /// Local variant of the method above: the same zone choice and yaw, without TransformPoint.
        /// </summary>
        public bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation)
        {
            var arr = zones.Where(_ => _.name == zoneName).ToArray();
            var len = arr.Length;
            if (len > 0)
            {
                var z = len > 1 ? arr.ElementAt(Random.Range(0, len)) : arr.First();
                localPosition = z.GenerateRandomPointInsideZone(out var heading);
                rotation = Quaternion.AngleAxis(heading, Vector3.up);
                return true;
            }

            if (zoneName == RoomZone.wholeRoom)
            {
                localPosition = new Vector3(Random.Range(0, coordsMapper.cellSize * currentSize.x), 0, Random.Range(0, coordsMapper.cellSize * currentSize.y));
                rotation = Quaternion.AngleAxis(Random.Range(0f, 360 - Mathf.Epsilon), Vector3.up);
                return true;
            }

            localPosition = default(Vector3);
            rotation = default(Quaternion);
            return false;
        }

        /// <summary>
        /// Sizes the drawn grid to currentSize cells of cellSize each; only SetCurrentSize calls
        /// it, and Awake does not.
        /// </summary>
        private void UpdateGrid()
        {
            if (drawGrid != null)
            {
                drawGrid.SetSize(currentSize.x, currentSize.y, coordsMapper.cellSize);
            }
        }

        /// <summary>
        /// Checks named zones only, so "_room" is found here only if a zone actually carries that
        /// name.
        /// </summary>
        public bool HasZone(string destinationZoneName) => zones.Any(zone => zone.name == destinationZoneName);
    }
}
