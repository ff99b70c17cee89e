/*
 * Paints a room's floor tiles through a mode object and records each change in a staging list.
 * Callers then either take the recorded steps with Commit or undo them with Revert. The
 * constructor picks the Instant mode. Reset rebuilds the floor root under the canvas and then
 * resets the current mode. Selection moves a border, looked up lazily under the canvas, to the
 * world position computed for a tile from the room's cell size and block layout.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Selections;
using GalraLio.Shared.Utils;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class FloorBuilder : IFloorBuilder
    {
        public RoomConductor Conductor { get; }
        public RectTransform FloorParent { get; private set; }
        public Transform RoomOrigin { get; }

        /// <summary>
        /// Select only writes this for valid tiles, so hiding the selection leaves the last
        /// selected tile here.
        /// </summary>
        public RoomCoordinates SelectedTile { get; private set; } = RoomCoordinates.InvalidPosition;

        private readonly Canvas floorCanvas;
        private FloorSelectionBorder selection;
        /// <summary>
        /// Paint steps since the last Commit or Revert, oldest first.
        /// </summary>
        private readonly List<FloorPaintStep> stage = new List<FloorPaintStep>();
        private FloorBuilderMode currentMode;

        public FloorBuilder(Canvas floorCanvas, RoomConductor conductor, Transform origin)
        {
            this.floorCanvas = floorCanvas;
            Conductor = conductor;
            RoomOrigin = origin;
            // Goes through the setter so currentMode exists before any Reset or paint call.
            Mode = FloorBuilderModeType.Instant;
        }

        public FloorBuilderModeType Mode
        {
            get { return currentMode.Type; }
            // Each assignment builds a new mode object in place of the previous one.
            set { currentMode = FloorBuilderMode.Create(this, value); }
        }

        public void Reset()
        {
            // The root is named after the room type, so an earlier root for the same type is found
            // and destroyed at once rather than at frame end, before the new one is made.
            var oldRoot = floorCanvas.transform.Find(Conductor.RoomSetupDataInfo.roomType.ToString());
            if (oldRoot != null)
            {
                Object.DestroyImmediate(oldRoot.gameObject);
            }
            FloorParent = new GameObject(Conductor.RoomSetupDataInfo.roomType.ToString()).AddComponent<RectTransform>();
            FloorParent.SetParent(floorCanvas.transform, false);
            // As the first sibling it draws before the canvas's other children.
            FloorParent.transform.SetAsFirstSibling();
            FloorParent.gameObject.layer = LayerMask.NameToLayer("WorldFloor");
            // The mode is reset only after the new FloorParent exists.
            currentMode.Reset();
        }

        public void PaintTile(RoomCoordinates coordinates, Identifiable<Sprite> floor, bool animate = false)
        {
            PaintTile(coordinates, floor, animate, true);
        }

        private void PaintTile(RoomCoordinates coordinates, Identifiable<Sprite> floor, bool animate, bool addToStage)
        {
            var tile = currentMode.GetTileSprite(coordinates);
            // Repainting the sprite a tile already shows does nothing and stages nothing, while a
            // tile with no sprite is always painted.
            if (tile != null && tile == floor.Thing)
            {
                return;
            }
            currentMode.PaintTile(coordinates, floor.Thing, animate);
            // Revert passes false here, so undoing a step does not stage a new one.
            if (addToStage)
            {
                // Keeps the previous sprite, possibly null, so Revert can restore it.
                stage.Add(new FloorPaintStep(coordinates, tile, floor));
            }
        }

        public void Select(RoomCoordinates tile)
        {
            if (selection == null)
            {
                // Found once, including inactive children, then cached.
                selection = floorCanvas.GetComponentInChildren<FloorSelectionBorder>(true);
            }
            if (tile == RoomCoordinates.InvalidPosition)
            {
                selection.IsVisible = false;
            }
            else
            {
                if (!selection.IsVisible)
                {
                    selection.IsVisible = true;
                }
                selection.transform.position = RoomCoordinatesToWorldPosition(tile);
                SelectedTile = tile;
            }
        }

        public List<FloorPaintStep> Commit()
        {
            // Copies before clearing, so later painting does not change the returned list.
            var willBeDone = stage.ToList();
            stage.Clear();
            return willBeDone;
        }

        public void Revert()
        {
            // Undoes newest first, so a tile painted s0 to s1 to s2 ends back on s0. Steps whose
            // previous sprite was null are skipped, and those tiles stay painted.
            foreach (var step in stage.Where(step => step.From != null).Reverse())
            {
                PaintTile(step.Coordinates, new Identifiable<Sprite>(step.From), false, false);
            }
            stage.Clear();
        }

        public Vector3 RoomCoordinatesToWorldPosition(RoomCoordinates coordinates)
        {
            var cellSize = Conductor.coordsMapper.cellSize;
            // With blockSize 4, FloorTilesCount 2 and cellSize 1, tile (3,1) gives blockFloorSize
            // 2, x = -7 and y = 3. That yields the local point (7, 5e-05, 3).
            var blockFloorSize = Conductor.RoomSetupDataInfo.blockSize / Conductor.RoomSetupDataInfo.FloorTilesCount;
            var x = ((-blockFloorSize * coordinates.x) * cellSize) - cellSize;
            var y = (blockFloorSize * coordinates.y * cellSize) + cellSize;
            var pos = new Vector3(-x, 5e-05f, y);
            // The point is built in the room origin's local space and converted to world space
            // here.
            return RoomOrigin.TransformPoint(pos);
        }
    }

    /// <summary>
    /// One staged floor change: the tile, its sprite before the change (null if none) and the
    /// sprite applied.
    /// </summary>
    public class FloorPaintStep
    {
        public readonly RoomCoordinates Coordinates;
        public readonly Sprite From;
        public readonly Identifiable<Sprite> To;

        public FloorPaintStep(RoomCoordinates coordinates, Sprite from, Identifiable<Sprite> to)
        {
            Coordinates = coordinates;
            From = from;
            To = to;
        }
    }

    /// <summary>
    /// Owns the actual tile rendering: the builder only asks it for a tile's current sprite, to
    /// paint a tile, or to reset.
    /// </summary>
    public abstract class FloorBuilderMode
    {
        public abstract FloorBuilderModeType Type { get; }

        protected FloorBuilder Builder;

        public abstract void Reset();

        public abstract void PaintTile(RoomCoordinates coordinates, Sprite floor, bool animate);

        public abstract Sprite GetTileSprite(RoomCoordinates coordinates);

        protected FloorBuilderMode(FloorBuilder builder)
        {
            Builder = builder;
        }

        public static FloorBuilderMode Create(FloorBuilder builder, FloorBuilderModeType type)
        {
            if (type == FloorBuilderModeType.Instant)
            {
                return new InstantFloorBuilderMode(builder);
            }
            return null;
        }
    }
}
