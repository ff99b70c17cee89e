/*
 * Tracks where equipment sits on a room's cell grid and answers placement queries for it. Awake
 * builds three bitmaps sized to the room's maximum cell count: floor occupancy, wall occupancy,
 * and a map read through CheckUnlockedCellsMap. The current room size, which can be smaller,
 * bounds the searches. Callers test a spot with CheckOccupationMap, commit it with
 * AddEquipmentToOccupationMap, and keep the returned PlacementResult so
 * RemoveEquipmentFromOccupationMap can later clear exactly those cells. Other helpers search for
 * free floor or wall spots, snap wall items to an edge, drive the optional grid overlay, and pick
 * points inside named zones.
 */
using System;
using System.Linq;
using UnityEngine;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.RenderHelpers;

namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// Because of ExecuteInEditMode, Awake and Start also run in the editor, which is why Start
    /// checks Application.isPlaying before hiding the grid.
    /// </summary>
    [AddComponentMenu("Kingdom/View/Rooms/Room Conductor")]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public class RoomConductor : MonoBehaviour
    {
        #region common public properties

        [Tooltip("Optional. If None - GameObject on which RoomConductor is placed will be used.")]
        public GameObject roomObject;

        public CoordsMapper coordsMapper;

        [InspectorHelpers.ReorderableList]
        public RoomZone[] zones;

        [SerializeField]
        private RoomSetupData roomSetupData = new RoomSetupData();

        #endregion

        #region public properties

        /// <summary>
        /// True only when a DrawGrid was found, its object is active in the hierarchy, and the
        /// component itself is enabled.
        /// </summary>
        public bool gridActive
        {
            get
            {
                return drawGrid != null && drawGrid.gameObject.activeInHierarchy && drawGrid.enabled;
            }
        }

        public Color gridColor
        {
            get
            {
                // Falls back to white when no grid was found, so callers always get a color.
                return drawGrid != null ? drawGrid.color : Color.white;
            }
        }

        public RoomCoordinates roomSize
        {
            get
            {
                return currentSize;
            }
        }

        public IRoomSetupDataInfo roomSetupDataInfo
        {
            get
            {
                return roomSetupData;
            }
        }

        #endregion

        /// <summary>
        /// The live room size in cells. It starts at the setup data's initial size and changes only
        /// through SetCurrentSize, while the bitmaps keep the maximum size.
        /// </summary>
        private RoomCoordinates currentSize;

        private GalraLio.MyGym.View.RenderHelpers.DrawGrid drawGrid;
        
        /// <summary>
        /// Floor cells claimed by equipment. It is written only by AddEquipmentToOccupationMap and
        /// RemoveEquipmentFromOccupationMap.
        /// </summary>
        private MathHelpers.OccupationBitMap occupationMap;
        /// <summary>
        /// Wall cells claimed by wall-mounted equipment. It is indexed with the same x/y grid as
        /// the floor map.
        /// </summary>
        private MathHelpers.OccupationBitMap wallOccupationMap;
        /// <summary>
        /// Placement is refused wherever IsOccupied reports this map's region as occupied.
        /// SetUnlockedCellsMap marks cells, and ResetUnlockedCellsMap clears them all.
        /// </summary>
        private MathHelpers.OccupationBitMap unlockedCellsMap;

        #region private methods

        /// <summary>
        /// The bitmaps are allocated here at maxSizeInCells, so growing the room with
        /// SetCurrentSize never needs a reallocation. Every public method that touches a map
        /// therefore depends on Awake having run.
        /// </summary>
        private void Awake()
        {
            if (roomObject == null)
            {
                roomObject = this.transform.gameObject;
            }

            if (drawGrid == null)
            {
                // The grid is looked up under roomObject, not necessarily under this component's
                // own object.
                drawGrid = roomObject.GetComponentInChildren<GalraLio.MyGym.View.RenderHelpers.DrawGrid>();
            }

            // force coords mapper update early
            this.coordsMapper.Update(true);

            // A serialized field can come back null after deserialization, so a default instance
            // keeps the size reads below from failing.
            if (roomSetupData == null)
            {
                roomSetupData = new RoomSetupData();
            }

            this.currentSize = roomSetupDataInfo.initialSizeInCells;

            var maxSize = roomSetupDataInfo.maxSizeInCells;

            this.occupationMap = new MathHelpers.OccupationBitMap(maxSize.x, maxSize.y);
            this.wallOccupationMap = new MathHelpers.OccupationBitMap(maxSize.x, maxSize.y);
            this.unlockedCellsMap = new MathHelpers.OccupationBitMap(maxSize.x, maxSize.y);
        }

        private void Start()
        {
            if (drawGrid != null && Application.isPlaying)
            {
                // force disable grid
                drawGrid.gameObject.SetActive(false);
            }

            // Passing true includes inactive children, so equipment that was disabled in the scene
            // is found and switched on at start.
            var equipments = roomObject.GetComponentsInChildren<IEquipmentActor>(true);
            if (equipments != null)
            {
                foreach (var equipment in equipments)
                {
                    // enable actors
                    equipment.gameObject.SetActive(true);
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Only the grid overlay is resized. Cells already set in the maps stay set, even if they
        /// now lie outside the new size.
        /// </summary>
        public void SetCurrentSize(RoomCoordinates size)
        {
            this.currentSize = size;
            this.UpdateGrid();
        }

        /// <summary>
        /// Commits an actor without checking room bounds or the unlocked map; CheckOccupationMap
        /// does those checks. On Invalid or NoOccupation nothing is written.
        /// </summary>
        public PlacementResult AddEquipmentToOccupationMap(IEquipmentActor actor)
        {
            var pos = actor.placement.position;
            var size = actor.orientedSize;

            var occupiesFloorSpace = actor.occupiesFloorSpace;
            var wallMounted = actor.wallMounted;

            if (!occupiesFloorSpace && !wallMounted)
            {
                return new PlacementResult(PlacementResult.State.NoOccupation);
            }

            if (occupiesFloorSpace && occupationMap.IsOccupied(pos.x, pos.y, size.x, size.y))
            {
                return new PlacementResult(PlacementResult.State.Invalid);
            }

            // The wall check uses the rectangle including the margin, but only the bare wall
            // rectangle is marked below. A neighbour therefore needs its margin region clear of
            // marked cells, while margins themselves are never stored.
            var wallPosMargin = actor.wallPositionWithMargin;
            var wallSizeMargin = actor.orientedWallSizeWithMargin;

            if (wallMounted && wallOccupationMap.IsOccupied(wallPosMargin.x, wallPosMargin.y, wallSizeMargin.x, wallSizeMargin.y))
            {
                return new PlacementResult(PlacementResult.State.Invalid);
            }

            // Floor only maps to OccupiesFloor, wall only maps to OccupiesWall, and both map to
            // OccupiesFloorAndWall. The NoOccupation case returned earlier.
            var result = new PlacementResult(
                !occupiesFloorSpace || !wallMounted
                    ? !occupiesFloorSpace
                        ? PlacementResult.State.OccupiesWall
                        : PlacementResult.State.OccupiesFloor
                    : PlacementResult.State.OccupiesFloorAndWall);

            if (occupiesFloorSpace)
            {
                occupationMap.Set(pos.x, pos.y, size.x, size.y, true);

                // The exact rectangles are recorded in the result so removal clears the same cells
                // even if the actor has since moved or rotated.
                result.occupationMapPosition = pos;
                result.occupationMapOrientedSize = size;
            }

            if (wallMounted)
            {
                var wallPos = actor.wallPosition;
                var wallSize = actor.orientedWallSize;

                wallOccupationMap.Set(wallPos.x, wallPos.y, wallSize.x, wallSize.y, true);

                result.wallOccupationMapPosition = wallPos;
                result.wallOccupationMapOrientedSize = wallSize;
            }

            return result;
        }

        /// <summary>
        /// Clears the floor and/or wall rectangles stored in the result, according to its state,
        /// then resets the caller's copy through the ref parameter. Any other state clears nothing.
        /// </summary>
        public void RemoveEquipmentFromOccupationMap(ref PlacementResult placementResult)
        {
            if (placementResult.state == PlacementResult.State.OccupiesFloor || placementResult.state == PlacementResult.State.OccupiesFloorAndWall)
            {
                var pos = placementResult.occupationMapPosition;
                var size = placementResult.occupationMapOrientedSize;

                occupationMap.Set(pos.x, pos.y, size.x, size.y, false);
            }

            if (placementResult.state == PlacementResult.State.OccupiesWall || placementResult.state == PlacementResult.State.OccupiesFloorAndWall)
            {
                var pos = placementResult.wallOccupationMapPosition;
                var size = placementResult.wallOccupationMapOrientedSize;

                wallOccupationMap.Set(pos.x, pos.y, size.x, size.y, false);
            }

            placementResult.Reset();
        }

        /// <summary>
        /// Performs the same tests as AddEquipmentToOccupationMap without writing anything. With
        /// alsoCheckConstraints, it first rejects spots outside currentSize or refused by the
        /// unlocked map. Constraint failures return Invalid before NoOccupation is considered, so
        /// even a non-occupying actor can be reported Invalid.
        /// </summary>
        public PlacementResult CheckOccupationMap(IEquipmentActor actor, bool alsoCheckConstraints = true)
        {
            var pos = actor.placement.position;
            var size = actor.orientedSize;

            var occupiesFloorSpace = actor.occupiesFloorSpace;
            var wallMounted = actor.wallMounted;

            if (alsoCheckConstraints && !pos.IsInConstraints(size, currentSize))
            {
                return new PlacementResult(PlacementResult.State.Invalid);
            }

            if (alsoCheckConstraints && !CheckUnlockedCellsMap(pos, size))
            {
                return new PlacementResult(PlacementResult.State.Invalid);
            }

            if (!occupiesFloorSpace && !wallMounted)
            {
                return new PlacementResult(PlacementResult.State.NoOccupation);
            }

            if (occupiesFloorSpace && occupationMap.IsOccupied(pos.x, pos.y, size.x, size.y))
            {
                return new PlacementResult(PlacementResult.State.Invalid);
            }

            var wallPosMargin = actor.wallPositionWithMargin;
            var wallSizeMargin = actor.orientedWallSizeWithMargin;

            if (wallMounted && wallOccupationMap.IsOccupied(wallPosMargin.x, wallPosMargin.y, wallSizeMargin.x, wallSizeMargin.y))
            {
                return new PlacementResult(PlacementResult.State.Invalid);
            }

            return new PlacementResult(!occupiesFloorSpace || !wallMounted
                                            ? !occupiesFloorSpace ? PlacementResult.State.OccupiesWall : PlacementResult.State.OccupiesFloor
                                            : PlacementResult.State.OccupiesFloorAndWall);
        }

        /// <summary>
        /// The map is resized only when the setup's maximum size has changed, then cleared
        /// entirely, so every cell is open again until SetUnlockedCellsMap marks regions.
        /// </summary>
        public void ResetUnlockedCellsMap()
        {
            var maxSize = roomSetupDataInfo.maxSizeInCells;

            if (unlockedCellsMap.sizeX != maxSize.x || unlockedCellsMap.sizeY != maxSize.y)
            {
                unlockedCellsMap.Resize(maxSize.x, maxSize.y);
            }

            unlockedCellsMap.Reset(false);
        }

        public void SetUnlockedCellsMap(RoomCoordinates origin, RoomCoordinates size)
        {
            unlockedCellsMap.Set(origin.x, origin.y, size.x, size.y, true);
        }

        /// <summary>
        /// Returns the negation of IsOccupied over the given rectangle, so any region marked
        /// through SetUnlockedCellsMap makes the check fail.
        /// </summary>
        public bool CheckUnlockedCellsMap(RoomCoordinates origin, RoomCoordinates orientedSize)
        {
            return !unlockedCellsMap.IsOccupied(origin.x, origin.y, orientedSize.x, orientedSize.y);
        }

        /// <summary>
        /// Searches outward from a start cell for a floor spot that is inside currentSize, free in
        /// the floor map and not refused by the unlocked map. At each cell it tries heading 0
        /// first, then heading 1 with the rotated size for non-square objects. It returns position
        /// (-1,-1) with heading 0 when the size is invalid or nothing fits.
        /// </summary>
        public EquipmentPlacement FindFreeSpace(RoomCoordinates startingPosition, RoomCoordinates objectSize)
        {
            if (objectSize.isValidSize)
            {
                // The start is clamped into the current room. For example, (-2, 12) in a 10x8 room
                // becomes (0, 7).
                startingPosition = new RoomCoordinates(
                    Math.Max(0, Math.Min(this.currentSize.x - 1, startingPosition.x)),
                    Math.Max(0, Math.Min(this.currentSize.y - 1, startingPosition.y))
                );

                // The spiral extent is twice the larger distance from the start to either edge, so
                // the spiral can reach both walls. For example, in a 10x8 room from (3,2) it is
                // (max(7,3)*2, max(6,2)*2) = (14, 12).
                var maxIterationSize = new RoomCoordinates(
                    Math.Max(this.currentSize.x - startingPosition.x, startingPosition.x) * 2,
                    Math.Max(this.currentSize.y - startingPosition.y, startingPosition.y) * 2
                );

                foreach (var result in MathHelpers.Spiral2DIterator.Iterate(maxIterationSize.x, maxIterationSize.y))
                {
                    var iteratorPosition = new RoomCoordinates(
                        result.x + startingPosition.x,
                        result.y + startingPosition.y
                    );

                    // Spiral offsets are added to the start, so cells left of or above the room
                    // come out negative and are skipped. Cells past the far edge are rejected by
                    // the size tests below.
                    if ((iteratorPosition.x >= 0 && iteratorPosition.y >= 0))
                    {
                        if (iteratorPosition.x + objectSize.x <= this.currentSize.x
                            && iteratorPosition.y + objectSize.y <= this.currentSize.y
                            && !occupationMap.IsOccupied(iteratorPosition.x, iteratorPosition.y, objectSize.x, objectSize.y)
                            && !unlockedCellsMap.IsOccupied(iteratorPosition.x, iteratorPosition.y, objectSize.x, objectSize.y))
                        {
                            return new EquipmentPlacement(iteratorPosition, 0);
                        }

                        if (objectSize.x != objectSize.y)
                        {
                            var rotatedOrientedSize = objectSize.sizeRotated;

                            if (iteratorPosition.x + rotatedOrientedSize.x <= this.currentSize.x
                                && iteratorPosition.y + rotatedOrientedSize.y <= this.currentSize.y
                                && !occupationMap.IsOccupied(iteratorPosition.x, iteratorPosition.y, rotatedOrientedSize.x, rotatedOrientedSize.y)
                                && !unlockedCellsMap.IsOccupied(iteratorPosition.x, iteratorPosition.y, rotatedOrientedSize.x, rotatedOrientedSize.y))
                            {
                                return new EquipmentPlacement(iteratorPosition, 1);
                            }
                        }
                    }
                }
            }

            return new EquipmentPlacement(new RoomCoordinates(-1, -1), 0);
        }

        /// <summary>
        /// Scans the four room edges in order (top, right, bottom, left) for a wall spot whose
        /// margin rectangle is free in the wall map. When occupiesFloorSpace is set, the matching
        /// floor rectangle must also be free. The first hit is returned with the heading of that
        /// edge, and position (-1,-1) if none fits.
        /// </summary>
        public EquipmentPlacement FindFreeSpaceOnWall(RoomCoordinates size, RoomCoordinates wallSize, RoomCoordinates wallSizeWithMargin, bool occupiesFloorSpace)
        {
            // A fresh placement is used so that a top-wall hit keeps its default y and heading,
            // with only x set.
            var result = new EquipmentPlacement();

            // Half the extra width the margin adds on one side. For example, a wall width of 2
            // with a margin width of 4 gives 1.
            var margin = (wallSizeWithMargin.x - wallSize.x) / 2;

            // Set when the previous position was blocked on the wall. The next free position is
            // then pushed forward by the margin, so the piece does not sit flush against the
            // blocker. A floor collision clears the flag again.
            var afterWallCollision = false;

            // top wall

            for (int i = 0; i < currentSize.x - wallSize.x; i++)
            {
                if (!wallOccupationMap.IsOccupied(i, 0, wallSizeWithMargin.x, wallSizeWithMargin.y))
                {
                    if (occupiesFloorSpace && occupationMap.IsOccupied(i, 0, size.x, size.y))
                    {
                        afterWallCollision = false;

                        continue;
                    }
                    else
                    {
                        result.position.x = i + (afterWallCollision ? margin : 0);

                        return result;
                    }
                }
                else
                {
                    afterWallCollision = true;
                }
            }

            // right wall

            var orientedSize = size.GetOrientedSize(1);
            // On the side walls, the piece runs along y, so sizes are taken in heading-1
            // orientation.
            var rotatedWallOrientedSize = wallSizeWithMargin.GetOrientedSize(1);

            afterWallCollision = false;

            for (int i = 0; i < currentSize.y - wallSize.y; i++)
            {
                if (!wallOccupationMap.IsOccupied(0, i, rotatedWallOrientedSize.x, rotatedWallOrientedSize.y))
                {
                    if (occupiesFloorSpace && occupationMap.IsOccupied(0, i, orientedSize.x, orientedSize.y))
                    {
                        afterWallCollision = false;

                        continue;
                    }
                    else
                    {
                        result.position.y = i + (afterWallCollision ? margin : 0);
                        result.heading = 1;

                        return result;
                    }
                }
                else
                {
                    afterWallCollision = true;
                }
            }

            // bottom wall

            var topOffset = currentSize.y - wallSize.y;
            // topOffset is the wall-map row for the far edge, while bottomOffset is the floor row
            // where the piece stands. The two differ when the wall and floor depths differ.
            var bottomOffset = currentSize.y - size.y;

            afterWallCollision = false;

            for (int i = 0; i < currentSize.x - wallSize.x; i++)
            {
                if (!wallOccupationMap.IsOccupied(i, topOffset, wallSizeWithMargin.x, wallSizeWithMargin.y))
                {
                    if (occupiesFloorSpace && occupationMap.IsOccupied(i, bottomOffset, size.x, size.y))
                    {
                        afterWallCollision = false;

                        continue;
                    }
                    else
                    {
                        result.position.x = i + (afterWallCollision ? margin : 0);
                        result.position.y = bottomOffset;
                        result.heading = 2;

                        return result;
                    }
                }
                else
                {
                    afterWallCollision = true;
                }
            }

            // left wall

            var leftWallOffset = currentSize.x - wallSize.y;
            // leftWallOffset is the wall-map column for the far x edge, and leftFloorOffset is the
            // floor column the returned position uses.
            var leftFloorOffset = currentSize.x - orientedSize.x;

            afterWallCollision = false;

            for (int i = 0; i < currentSize.y - wallSize.y; i++)
            {
                if (!wallOccupationMap.IsOccupied(leftWallOffset, i, rotatedWallOrientedSize.x, rotatedWallOrientedSize.y))
                {
                    if (occupiesFloorSpace && occupationMap.IsOccupied(leftFloorOffset, i, orientedSize.x, orientedSize.y))
                    {
                        afterWallCollision = false;

                        continue;
                    }
                    else
                    {
                        result.position.x = leftFloorOffset;
                        result.position.y = i + (afterWallCollision ? margin : 0);
                        result.heading = 3;
                        return result;
                    }
                }
                else
                {
                    afterWallCollision = true;
                }
            }

            // nothing found
            result.position = new RoomCoordinates(-1, -1);

            return result;
        }

        /// <summary>
        /// Validates a position against room bounds and the unlocked map for the current heading,
        /// and returns false if either test fails. Floor items are simply clamped inside the room.
        /// Wall items keep their heading if they already touch the matching wall; otherwise they
        /// snap to the first edge within one cell, in order top, right, bottom, left, updating
        /// heading through the ref parameter.
        /// </summary>
        public bool ClampToContraints(RoomCoordinates position, RoomCoordinates size, bool wallMounted, out RoomCoordinates result, ref int heading)
        {
            var sizeOriented = size.GetOrientedSize(heading);
                    
            if (!position.IsInConstraints(sizeOriented, currentSize))
            {
                result = default(RoomCoordinates);
                
                return false;
            }

            if (!CheckUnlockedCellsMap(position, sizeOriented))
            {
                result = default(RoomCoordinates);
                
                return false;
            }

            if (wallMounted)
            {
                RoomCoordinates maxWallPosition = new RoomCoordinates(currentSize.x - sizeOriented.x, currentSize.y - sizeOriented.y);

                // Heading 0 pairs with the top edge (y = 0), 1 with x = 0, 2 with the far y edge,
                // and 3 with the far x edge. When the piece already rests against its own wall, it
                // is only clamped.
                if (
                    (heading == 0 && position.y <= 0)
                 || (heading == 1 && position.x <= 0)
                 || (heading == 2 && position.y >= maxWallPosition.y)
                 || (heading == 3 && position.x >= maxWallPosition.x)
                )
                {
                    result = position.ClampToContraints(sizeOriented, currentSize);

                    return true;
                }

                // For example, a piece at (4,1) with heading 1 is not at x = 0, so this branch
                // moves it to y = 0 and heading 0. Near a corner, the top edge wins because it is
                // tested first.
                if (position.y <= 1)
                {
                    heading = 0;
                    position.y = 0;
                    result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);

                    return true;
                }

                if (position.x <= 1)
                {
                    heading = 1;
                    position.x = 0;
                    result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);

                    return true;
                }

                if (position.y >= currentSize.y - size.y - 1)
                {
                    heading = 2;
                    position.y = currentSize.y - size.y;
                    result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);

                    return true;
                }

                if (position.x >= currentSize.x - size.y - 1)
                {
                    heading = 3;
                    position.x = currentSize.x - size.y;
                    result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);

                    return true;
                }

                // A wall item more than one cell away from every edge cannot be placed.
                result = default(RoomCoordinates);

                return false;
            }

            result = position.ClampToContraints(sizeOriented, currentSize);

            return true;
        }

        public void AnimateGrid(Color fromColor, Color toColor, float time)
        {
            if (drawGrid != null)
            {
                drawGrid.Animate(fromColor, toColor, time);
            }
        }

        public void SetGridColor(Color color)
        {
            if (drawGrid != null)
            {
                drawGrid.SetColor(color);
            }
        }

        /// <summary>
        /// Returns the position of the first zone whose name matches, mapping its 2D position to
        /// local x/z at height 0 and then into world space. The wholeRoom name is used only if no
        /// zone has that name.
        /// </summary>
        public bool GetZoneCenter(string zoneName, out Vector3 position)
        {
            foreach (var zone in zones)
            {
                if (zone.name == zoneName)
                {
                    var zonePosition = zone.position;
                    position = this.transform.TransformPoint(new Vector3(zonePosition.x, 0, zonePosition.y));

                    return true;
                }
            }

            if (zoneName == CharacterDestination.wholeRoom)
            {
                // The centre of the current room. For example, a cell size of 1 and a 10x8 room
                // give local (5, 0, 4).
                position = this.transform.TransformPoint(
                                new Vector3(
                                    coordsMapper.cellSize * currentSize.x * 0.5f,
                                    0,
                                    coordsMapper.cellSize * currentSize.y * 0.5f
                                )
                            );

                return true;
            }

            position = default(Vector3);

            return false;
        }

        public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
        {
            // The query is deferred and is re-run by Count and again by First or ElementAt; the
            // zones array must not change in between.
            var zonesFound = from x in zones where x.name == zoneName select x;
            var zonesCount = zonesFound.Count();

            if (zonesCount > 0)
            {
                // The integer Random.Range excludes its upper bound, so the index is always
                // between 0 and zonesCount - 1. A single match skips the random call.
                var zone = zonesCount <= 1 ? zonesFound.First() : zonesFound.ElementAt(UnityEngine.Random.Range(0, zonesCount));

                position = this.transform.TransformPoint(zone.GenerateRandomPointInsideZone());

                return true;
            }

            if (zoneName == CharacterDestination.wholeRoom)
            {
                // A uniformly random local point over the whole current floor area, at height 0.
                position = this.transform.TransformPoint(
                                new Vector3(
                                    UnityEngine.Random.Range(0f, coordsMapper.cellSize * currentSize.x),
                                    0,
                                    UnityEngine.Random.Range(0f, coordsMapper.cellSize * currentSize.y)
                                )
                           );

                return true;
            }

            position = default(Vector3);

            return false;
        }

        /// <summary>
        /// Works like the overload above, but also returns a yaw. For a named zone the angle comes
        /// from the zone itself; for the whole room it is random.
        /// </summary>
        public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
        {
            var zonesFound = from x in zones where x.name == zoneName select x;
            var zonesCount = zonesFound.Count();

            if (zonesCount > 0)
            {
                var zone = zonesCount <= 1 ? zonesFound.First() : zonesFound.ElementAt(UnityEngine.Random.Range(0, zonesCount));

                float headingAngle;

                var localPos = zone.GenerateRandomPointInsideZone(out headingAngle);

                rotation = Quaternion.AngleAxis(headingAngle, Vector3.up);

                position = this.transform.TransformPoint(localPos);

                return true;
            }

            if (zoneName == CharacterDestination.wholeRoom)
            {
                position = this.transform.TransformPoint(
                                new Vector3(
                                    UnityEngine.Random.Range(0f, coordsMapper.cellSize * currentSize.x),
                                    0,
                                    UnityEngine.Random.Range(0f, coordsMapper.cellSize * currentSize.y)
                                )
                           );

                // The upper bound stays just below 360, so the angle never equals 360 degrees.
                rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f - Mathf.Epsilon), Vector3.up);

                return true;
            }

            position = default(Vector3);
            rotation = default(Quaternion);

            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// The grid is sized in cells and scaled by the mapper's cell size. Nothing happens if no
        /// DrawGrid was found.
        /// </summary>
        private void UpdateGrid()
        {
            if (drawGrid != null)
            {
                drawGrid.SetSize(currentSize.x, currentSize.y, coordsMapper.cellSize);
            }
        }

        #endregion
    }
}
