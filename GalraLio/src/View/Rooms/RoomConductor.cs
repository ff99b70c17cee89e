using Data.Common;
using Data.Room;
using MathHelpers;
using System;
using System.Linq;
using UnityEngine;
using View.RenderHelpers;

namespace View.Rooms {

  /// <summary>
  /// Helper class for ensuring placing equipment in rooms.
  /// </summary>
  [ExecuteInEditMode, DisallowMultipleComponent, AddComponentMenu("Kingdom/View/Rooms/Room Conductor")]
  public class RoomConductor : MonoBehaviour {

    /// <summary>
    /// Optional object which should be a direct parent to grid and equipment placement objects. Use this if you want to place
    /// RoomConductor in some object different from one a "room" is placed in. (ie. it was placed in parent of a room).
    /// </summary>
    [Tooltip("Optional. If None - GameObject on which RoomConductor is placed will be used.")]
    public GameObject roomObject;

    /// <summary>
    /// A coordinates mapper/1:N ratio.
    /// </summary>
    public CoordsMapper coordsMapper;

    /// <summary>
    /// Array of zones for this room.
    /// </summary>
    [InspectorHelpers.ReorderableList]
    public RoomZone[] zones;


    [SerializeField]
    private RoomSetupData roomSetupData = new RoomSetupData();

    /// <summary>
    /// Current size of this room.
    /// </summary>
    private RoomCoordinates currentSize;

    /// <summary>
    /// A <see cref="DrawGrid"/> component for this room.
    /// </summary>
    private DrawGrid drawGrid;

    /// <summary>
    /// Occupation map for this room.
    /// </summary>
    private OccupationBitMap occupationMap;

    /// <summary>
    /// Occupation map for places on the walls. This have a margin around the walls - between walls and horizontal walls.
    /// </summary>
    private OccupationBitMap wallOccupationMap;

    /// <summary>
    /// Unlocked equipment grid areas map.
    /// </summary>
    private OccupationBitMap unlockedCellsMap;


    /// <summary>
    /// Returns whether a grid is active.
    /// </summary>
    public bool gridActive {
      // Active only when its GameObject is active in the hierarchy and the component itself is
      // enabled.
      get { return drawGrid != null && drawGrid.gameObject.activeInHierarchy && drawGrid.enabled; }
    }

    /// <summary>
    /// Returns a color of a grid.
    /// </summary>
    public Color gridColor {
      // White when no grid was found.
      get { return drawGrid != null ? drawGrid.color : Color.white; }
    }

    /// <summary>
    /// Returns a current room size.
    /// </summary>
    public RoomCoordinates roomSize {
      get { return currentSize; }
    }

    public IRoomSetupDataInfo roomSetupDataInfo {
      get { return roomSetupData; }
    }


    /// <summary>
    /// Initializes object on awake.
    /// </summary>
    private void Awake() {
      // Defaults to this object, so the grid and equipment lookups search under the room.
      if (roomObject == null) roomObject = gameObject;
      if (drawGrid == null) drawGrid = roomObject.GetComponentInChildren<DrawGrid>();
      coordsMapper.Update(true);
      if (roomSetupData == null) roomSetupData = new RoomSetupData();
      currentSize = roomSetupDataInfo.initialSizeInCells;
      var maxSize = roomSetupDataInfo.maxSizeInCells;
      // All maps are allocated at the maximum room size, so the current size can change within
      // maxSizeInCells without reallocating.
      occupationMap = new OccupationBitMap(maxSize.x, maxSize.y);
      wallOccupationMap = new OccupationBitMap(maxSize.x, maxSize.y);
      unlockedCellsMap = new OccupationBitMap(maxSize.x, maxSize.y);
    }

    /// <summary>
    /// Initializes object on start.
    /// </summary>
    private void Start() {
      if (drawGrid != null) {
        // The component also runs in edit mode, where the grid stays visible; it is hidden only
        // while playing.
        if (Application.isPlaying) drawGrid.gameObject.SetActive(false);
      }
      // Passing true includes inactive children, so equipment that starts disabled is switched on.
      var rootActors = roomObject.GetComponentsInChildren<View.Actors.IEquipmentActor>(true);
      if (rootActors != null) {
        foreach (var rootActor in rootActors) {
          rootActor.gameObject.SetActive(true);
        }
      }
    }


    /// <summary>
    /// Sets current room size.
    /// </summary>
    /// <param name="size">Size in cells.</param>
    public void SetCurrentSize(RoomCoordinates size) {
      // Only the grid follows the new size; the maps keep their size, so size must stay within
      // maxSizeInCells.
      currentSize = size;
      UpdateGrid();
    }

    /// <summary>
    /// Adds TNull Actor to occupation maps.
    /// </summary>
    /// <param name="actor">Owner object.</param>
    /// <returns>Placement information based on input data (what was added to the maps and where).</returns>
    public PlacementResult AddEquipmentToOccupationMap(View.Actors.IEquipmentActor actor) {
      var origin = actor.placement.position;
      var size = actor.orientedSize;
      var occupiesFloorSpace = actor.occupiesFloorSpace;
      var wallMounted = actor.wallMounted;
      
      if (!occupiesFloorSpace && !wallMounted) return new PlacementResult(PlacementResult.State.NoOccupation);
      // Room bounds and blocked cells are not tested here; those checks live only in
      // CheckOccupationMap.
      if (occupiesFloorSpace && occupationMap.IsOccupied(origin.x, origin.y, size.x, size.y)) return new PlacementResult(PlacementResult.State.Invalid);
      var wallOrigin = actor.wallPositionWithMargin;
      var wallOrientedSize = actor.orientedWallSizeWithMargin;
      if (wallMounted && wallOccupationMap.IsOccupied(wallOrigin.x, wallOrigin.y, wallOrientedSize.x, wallOrientedSize.y)) return new PlacementResult(PlacementResult.State.Invalid);

      // The case where both flags are false has already returned, so this picks wall only, floor
      // only, or both.
      var placementResult = new PlacementResult((!occupiesFloorSpace || wallMounted == false)  ? (!occupiesFloorSpace ? PlacementResult.State.OccupiesWall : PlacementResult.State.OccupiesFloor) : PlacementResult.State.OccupiesFloorAndWall);
      if (occupiesFloorSpace) {
        occupationMap.Set(origin.x, origin.y, size.x, size.y);
        // The result records exactly the cells set here, so RemoveEquipmentFromOccupationMap
        // clears the same area even if the actor's position or size changes later.
        placementResult.occupationMapPosition = origin;
        placementResult.occupationMapOrientedSize = size;
      }
      if (wallMounted) {
        var wallOriginRaw = actor.wallPosition;
        var wallOrientedSizeRaw = actor.orientedWallSize;
        // The map stores the wall footprint without margin, while the check above uses the margin.
        // This keeps at least the margin between neighbouring wall items without each one
        // reserving it.
        wallOccupationMap.Set(wallOriginRaw.x, wallOriginRaw.y, wallOrientedSizeRaw.x, wallOrientedSizeRaw.y);
        placementResult.wallOccupationMapPosition = wallOriginRaw;
        placementResult.wallOccupationMapOrientedSize = wallOrientedSizeRaw;
      }
      return placementResult;
    }

    /// <summary>
    /// Clears only what the given result records, so it must be the result
    /// AddEquipmentToOccupationMap returned for this actor. The ref lets Reset act on the caller's
    /// copy.
    /// </summary>
    public void RemoveEquipmentFromOccupationMap(ref PlacementResult placementResult) {
      if (placementResult.state == PlacementResult.State.OccupiesFloor || placementResult.state == PlacementResult.State.OccupiesFloorAndWall) {
        var origin = placementResult.occupationMapPosition;
        var orientedSize = placementResult.occupationMapOrientedSize;
        occupationMap.Set(origin.x, origin.y, orientedSize.x, orientedSize.y, false);
      }
      if (placementResult.state == PlacementResult.State.OccupiesWall || placementResult.state == PlacementResult.State.OccupiesFloorAndWall) {
        var origin = placementResult.wallOccupationMapPosition;
        var orientedSize = placementResult.wallOccupationMapOrientedSize;
        wallOccupationMap.Set(origin.x, origin.y, orientedSize.x, orientedSize.y, false);
      }
      placementResult.Reset();
    }

    /// <summary>
    /// Checks if actor can be placed in the room. Depending on actor's occupation placement $can be free or not.
    /// </summary>
    /// <param name="actor">Owner object info.</param>
    /// <param name="alsoCheckConstraints">Should we also check room constraints (rooms size, locked areas, etc.).</param>
    /// <returns>Depending on actor's occupation placement $true if a room can be occupied or free.</returns>
    public PlacementResult CheckOccupationMap(View.Actors.IEquipmentActor actor, bool alsoCheckConstraints = true) {
      var origin = actor.placement.position;
      var size = actor.orientedSize;
      var occupiesFloorSpace = actor.occupiesFloorSpace;
      var wallMounted = actor.wallMounted;
      
      // Bounds and blocked cells are tested before the occupation kind. Even an actor that
      // occupies nothing is Invalid outside the room or on blocked cells.
      if (alsoCheckConstraints && origin.IsInConstraints(size, currentSize) == false) return new PlacementResult(PlacementResult.State.Invalid);
      // A set bit in unlockedCellsMap blocks placement; only areas with no set bit pass.
      if (alsoCheckConstraints && CheckUnlockedCellsMap(origin, size) == false)  return new PlacementResult(PlacementResult.State.Invalid);

      if (!occupiesFloorSpace && !wallMounted) return new PlacementResult(PlacementResult.State.NoOccupation);

      if (occupiesFloorSpace == true && occupationMap.IsOccupied(origin.x, origin.y, size.x, size.y)) return new PlacementResult(PlacementResult.State.Invalid);
      var wallOrigin = actor.wallPositionWithMargin;
      var wallOrientedSize = actor.orientedWallSizeWithMargin;
      if (wallMounted == true && wallOccupationMap.IsOccupied(wallOrigin.x, wallOrigin.y, wallOrientedSize.x, wallOrientedSize.y)) return new PlacementResult(PlacementResult.State.Invalid);
      
      // successful check
      return new PlacementResult(((occupiesFloorSpace == true && wallMounted == true) ? PlacementResult.State.OccupiesFloorAndWall : (occupiesFloorSpace == true ? PlacementResult.State.OccupiesFloor : PlacementResult.State.OccupiesWall)));
    }

    public void ResetUnlockedCellsMap() {
      var mapSize = roomSetupDataInfo.maxSizeInCells;
      // Brings the map to the current maximum size before it is reset.
      if (unlockedCellsMap.sizeX != mapSize.x || unlockedCellsMap.sizeY != mapSize.y) {
        unlockedCellsMap.Resize(mapSize.x, mapSize.y);
      }
      unlockedCellsMap.Reset();
    }

    /// <summary>
    /// Marks cells that CheckUnlockedCellsMap, FindFreeSpace and ClampToContraints then treat as
    /// blocked.
    /// </summary>
    public void SetUnlockedCellsMap(RoomCoordinates origin, RoomCoordinates size) {
      unlockedCellsMap.Set(origin.x, origin.y, size.x, size.y);
    }

    public bool CheckUnlockedCellsMap(RoomCoordinates origin, RoomCoordinates orientedSize) {
      return !unlockedCellsMap.IsOccupied(origin.x, origin.y, orientedSize.x, orientedSize.y);
    }

    /// <summary>
    /// Finds some free space in the room for the $objectSize.
    /// </summary>
    /// <param name="startingPosition">A position from which to start looking for free space.</param>
    /// <param name="objectSize">Object size in heading 0.</param>
    /// <returns>First found free place or invalid coordinates if there is no more space.</returns>
    public EquipmentPlacement FindFreeSpace(RoomCoordinates startingPosition, RoomCoordinates objectSize) {
      if (objectSize.isValidSize) {

        // clamp starting position to room's constraints (using the same method Internal does but without heading as we do not modify the size)
        startingPosition = new RoomCoordinates(Math.Max(0, Math.Min(currentSize.x - 1, startingPosition.x)), Math.Max(0, Math.Min(currentSize.y - 1, startingPosition.y)));
        
        // maximum allowed search cells
        var maxSearchArea = new RoomCoordinates(Math.Max(currentSize.x - startingPosition.x, startingPosition.x) * 2 /*due to the fact that "Spiral" include negative space*/, Math.Max(currentSize.y - startingPosition.y, startingPosition.y) * 2);

        // this algorithm is not perfect, we don't have constraints check, which could check if enough space is available
        foreach (var spiralPos in Spiral2DIterator.Iterate(maxSearchArea.x, maxSearchArea.y)) {
          var testPos = new RoomCoordinates(spiralPos.x + startingPosition.x, spiralPos.y + startingPosition.y);
          // Negative positions from the spiral are skipped. The far bound is checked below
          // together with the object size.
          if (testPos.x >= 0 && testPos.y >= 0) {

            // Only the floor map and the blocked-cell map are tested; the wall map is not
            // consulted.
            if (testPos.x + objectSize.x <= currentSize.x && testPos.y + objectSize.y <= currentSize.y && occupationMap.IsOccupied(testPos.x, testPos.y, objectSize.x, objectSize.y) == false && unlockedCellsMap.IsOccupied(testPos.x, testPos.y, objectSize.x, objectSize.y) == false) {
              return new EquipmentPlacement(testPos, 0);
            }
            else if (objectSize.x != objectSize.y) {
              var sizeRotated = objectSize.sizeRotated;

              if (testPos.x + sizeRotated.x <= currentSize.x && testPos.y + sizeRotated.y <= currentSize.y && occupationMap.IsOccupied(testPos.x, testPos.y, sizeRotated.x, sizeRotated.y) == false  && unlockedCellsMap.IsOccupied(testPos.x, testPos.y, sizeRotated.x, sizeRotated.y) == false) {
                return new EquipmentPlacement(testPos, 1);
              }
            }
          }
        }
      }
      // (-1, -1) means either no space was found or the size was invalid.
      return new EquipmentPlacement(new RoomCoordinates(-1, -1), 0);
    }

    public EquipmentPlacement FindFreeSpaceOnWall(RoomCoordinates size, RoomCoordinates wallSize, RoomCoordinates wallSizeWithMargin, bool occupiesFloorSpace) {
      var result = new EquipmentPlacement();
      // Half the extra cells that the margin adds along the wall. With wallSize.x 2 and
      // wallSizeWithMargin.x 4 this is 1, so a slot found right after a margin-blocked slot is
      // moved one cell in, to sit inside its margin window.
      var sizeHalfDifference = (wallSizeWithMargin.x - wallSize.x) / 2;
      
      // #0 horizontal
      var skip = true;
      // Walls are searched in heading order 0 to 3, and the first free slot wins. The bound is
      // exclusive: for a 10-cell room and a 2-cell item, x runs from 0 to 7.
      for (var x = 0; x < currentSize.x - wallSize.x; x++) {
        if (wallOccupationMap.IsOccupied(x, 0, wallSizeWithMargin.x, wallSizeWithMargin.y) == false) {
          if (occupiesFloorSpace && occupationMap.IsOccupied(x, 0, size.x, size.y)) {
            skip = true;
            continue;
          }
          result.position.x = x + (skip ? 0 : sizeHalfDifference);
          return result;
        }
        skip = false;
      }
      // rotated size variables
      var sizeRotated = size.GetOrientedSize(1);
      var wallSizeWithMarginRotated = wallSizeWithMargin.GetOrientedSize(1);

      // #1 vertical
      skip = true;
      for (var y = 0; y < currentSize.y - wallSize.y; y++) {
        if (wallOccupationMap.IsOccupied(0, y, wallSizeWithMarginRotated.x, wallSizeWithMarginRotated.y) == false) {
          if (occupiesFloorSpace && occupationMap.IsOccupied(0, y, sizeRotated.x, sizeRotated.y)) {
            skip = true;
            continue;
          }
          result.position.y = y + (skip ? 0 : sizeHalfDifference);
          result.heading = 1;
          return result;
        }
        skip = false;
      }
      // aux variables
      var wallMaxY = currentSize.y - wallSize.y;
      var floorMaxY = currentSize.y - size.y;

      // #2 horizontal
      skip = true;
      for (var x = 0; x < currentSize.x - wallSize.x; x++) {
        // The wall map is tested at row wallMaxY and the floor map at row floorMaxY, the far edge
        // for each footprint.
        if (wallOccupationMap.IsOccupied(x, wallMaxY, wallSizeWithMargin.x, wallSizeWithMargin.y) == false) {
          if (occupiesFloorSpace && occupationMap.IsOccupied(x, floorMaxY, size.x, size.y)) {
            skip = true;
            continue;
          }
          result.position.x = x + (skip ? 0 : sizeHalfDifference);
          result.position.y = floorMaxY;
          result.heading = 2;
          return result;
        }
        skip = false;
      }

      // #3 vertical
      var wallMaxX = currentSize.x - wallSize.y;
      var floorMaxX = currentSize.x - size.y;
      skip = true;
      for (var y = 0; y < currentSize.y - wallSize.y; y++) {
        if (wallOccupationMap.IsOccupied(wallMaxX, y, wallSizeWithMarginRotated.x, wallSizeWithMarginRotated.y) == false) {
          if (occupiesFloorSpace && occupationMap.IsOccupied(floorMaxX, y, sizeRotated.x, sizeRotated.y)) {
            skip = true;
            continue;
          }
          result.position.x = floorMaxX;
          result.position.y = y + (skip ? 0 : sizeHalfDifference);
          result.heading = 3;
          return result;
        }
        skip = false;
      }


      result.position = new RoomCoordinates(-1, -1);
      return result;
    }

    /// <summary>
    /// Clamps a position to room's constraints, snapping wall mounted equipment to the nearest wall.
    /// </summary>
    public bool ClampToContraints(RoomCoordinates position, RoomCoordinates size, bool wallMounted, out RoomCoordinates result, ref int heading) {
      // This is the size oriented by the incoming heading. It is used for the bounds test, the
      // blocked-cell test and for clamping.
      var wallSize = size.GetOrientedSize(heading);
      if (!position.IsInConstraints(wallSize, currentSize)) {
        result = new RoomCoordinates();
        return false;
      }
      else if (CheckUnlockedCellsMap(position, wallSize) == false) {
        result = new RoomCoordinates();
        return false;
      }
      // thanks to fixed heading we won't end up with weird item rotations
      else if (wallMounted) {
        var floorMax = new RoomCoordinates(currentSize.x - wallSize.x, currentSize.y - wallSize.y);
        // The item already stands against the wall its heading faces, so the heading is kept and
        // the position is only clamped.
        if ((heading == 0 && position.y <= 0) || (heading == 1 && position.x <= 0) || (heading == 2 && position.y >= floorMax.y) || (heading == 3 && position.x >= floorMax.x)) {
          result = position.ClampToContraints(wallSize, currentSize);
          return true;
        }

        // Otherwise the item snaps to a wall within one cell, testing headings 0, 1, 2, 3 in that
        // order, so near a corner the earlier heading wins. heading is changed only in these
        // branches.
        if (position.y <= 1) {
          heading = 0;
          position.y = 0;
          result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);
          return true;
        }

        if (position.x <= 1) {
          heading = 1;
          position.x = 0;
          result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);
          return true;
        }

        if (position.y >= currentSize.y - size.y - 1) {
          heading = 2;
          position.y = currentSize.y - size.y;
          result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);
          return true;
        }

        if (position.x >= currentSize.x - size.y - 1) {
          heading = 3;
          position.x = currentSize.x - size.y;
          result = position.ClampToContraints(size.GetOrientedSize(heading), currentSize);
          return true;
        }

        // Too far from every wall: this fails and leaves heading unchanged.
        result = new RoomCoordinates();
        return false;

      }
      else {
        // Floor equipment keeps its heading and is only clamped inside the room.
        result = position.ClampToContraints(wallSize, currentSize);
        return true;
      }
    }

    /// <summary>
    /// Animates a grid color.
    /// </summary>
    /// <param name="fromColor">From color.</param>
    /// <param name="toColor">To color.</param>
    /// <param name="time">Time of a transition.</param>
    public void AnimateGrid(Color fromColor, Color toColor, float time) {
      if (drawGrid != null) drawGrid.Animate(fromColor, toColor, time);
    }

    /// <summary>
    /// Sets a grid color.
    /// </summary>
    /// <param name="color">A color.</param>
    public void SetGridColor(Color color) {
      if (drawGrid != null) {
        drawGrid.SetColor(color);
      }
    }

    /// <summary>
    /// Returns the first found zone who has name equal to $zoneName. If no matching zone name if found a $whole room random position is returned.
    /// </summary>
    /// <param name="zoneName">Name of a zone.</param>
    /// <param name="position">First found zone center.</param>
    /// <returns>$True if a zone was found, $false otherwise.</returns>
    public bool GetZoneCenter(string zoneName, out Vector3 position) {
      // zones must not be null. The first zone with a matching name wins, so a zone named like
      // CharacterDestination.wholeRoom takes precedence over the whole-room fallback.
      foreach (var zone in zones) {
        if (zone.name == zoneName) {
          var zonePosition = zone.position;
          // Zone x,y maps to local x,z on the floor plane at height 0, then to world space through
          // this transform rather than roomObject's.
          position = transform.TransformPoint(new Vector3(zonePosition.x, 0f, zonePosition.y));
          return true;
        }
      }
      if (zoneName == CharacterDestination.wholeRoom) {
        // Room centre in local space: cellSize 0.5 and a 10 by 8 room give (2.5, 0, 2).
        position = transform.TransformPoint(new Vector3(coordsMapper.cellSize * currentSize.x * 0.5f, 0f, coordsMapper.cellSize * currentSize.y * 0.5f));
        return true;
      }
      position = new Vector3();
      return false;
    }

    /// <summary>
    /// Returns a random position from the first found zone who has name equal to $zoneName. If no matching zone name if found a random
    /// position from $whole room is returned.
    /// </summary>
    /// <param name="zoneName">Name of a zone.</param>
    /// <param name="position">Random position from first found zone.</param>
    /// <returns>$True if a zone was found, $false otherwise.</returns>
    public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position) {
      // A random zone is picked among all zones with this name, not only the first.
      var zonesWithName = zones.Where(x => x.name == zoneName);
      var count = zonesWithName.Count();
      var cellSize = coordsMapper.cellSize;
      if (count > 0) {
        // Integer Random.Range excludes the upper bound, so the index lies in 0..count-1.
        var zone = count > 1 ? zonesWithName.ElementAt(UnityEngine.Random.Range(0, count)) : zonesWithName.First();
        position = transform.TransformPoint(zone.GenerateRandomPointInsideZone());
        return true;
      }
      if (zoneName == CharacterDestination.wholeRoom) {
        // Uniform over the room rectangle in local space; float Random.Range can return the upper
        // bound.
        position = transform.TransformPoint(new Vector3(UnityEngine.Random.Range(0f, cellSize * currentSize.x), 0f, UnityEngine.Random.Range(0f, cellSize * currentSize.y)));
        return true;
      }
      position = new Vector3();
      return false;
    }

    /// <summary>
    /// Returns a random position with random rotation from the first found zone who has name equal to $zoneName. If no matching zone name if found a random
    /// position and a random rotation from $whole room is returned.
    /// </summary>
    /// <param name="zoneName">Name of a zone.</param>
    /// <param name="position">Random position from first found zone.</param>
    /// <param name="rotation">Random rotation from first found zone.</param>
    /// <returns>$True if a zone was found, $false otherwise.</returns>
    public bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation) {
      var zonesWithName = zones.Where(x => x.name == zoneName);
      var count = zonesWithName.Count();
      var cellSize = coordsMapper.cellSize;
      if (count > 0) {
        var zone = count > 1 ? zonesWithName.ElementAt(UnityEngine.Random.Range(0, count)) : zonesWithName.First();
        float yRotation;
        var generatedPosition = zone.GenerateRandomPointInsideZone(out yRotation);
        rotation = Quaternion.AngleAxis(yRotation, Vector3.up);
        position = transform.TransformPoint(generatedPosition);
        return true;
      }
      if (zoneName == CharacterDestination.wholeRoom) {
        position = transform.TransformPoint(new Vector3(UnityEngine.Random.Range(0f, cellSize * currentSize.x), 0f, UnityEngine.Random.Range(0f, cellSize * currentSize.y)));
        rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f - Mathf.Epsilon), Vector3.up);
        return true;
      }
      position = new Vector3();
      // The default Quaternion is all zeros, not identity, so callers must check the return value
      // before using rotation.
      rotation = new Quaternion();
      return false;
    }

    /// <summary>
    /// Updates a size of a grid.
    /// </summary>
    private void UpdateGrid() {
      if (drawGrid != null) {
        drawGrid.SetSize(currentSize.x, currentSize.y, coordsMapper.cellSize);
      }
    }

  }

}
