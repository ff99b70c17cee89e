/*
 * Holds the room's size in cells and derives the geometric size plus the rectangles of the four
 * wall sides and four corners. The layout's origin is the outer corner of corner 0. Update either
 * jumps to a new size or tweens the cell count with LeanTween. On every step it recomputes the
 * rectangles and raises animationUpdateCallback, then raises animationCompleteCallback at the end.
 * The view and all its helpers read this one shared object.
 */
using Data.Room;
using System;
using UnityEngine;

namespace View.Rooms.SideBySideExpandRoom
{
    [Serializable]
    public class SideBySideExpandRoomViewSizes
    {
        public Action animationUpdateCallback;
        public Action animationCompleteCallback;

        public const float defaultCellSize = .1f;

        public Rect[] corners { get; private set; }

        public Rect[] sides { get; private set; }

        public RoomConductor conductor;

        public float wallWidth = 0.06f;   
        public float wallHeight = 0.6f;
        public float baseHeight = 0.12f;
        private Vector2 _sizeGeom;
        private Vector2 _maxSizeCells;
        private Vector2 _sizeCells;
        private GameObject parent = null;
        private float sizeAnimationTime = 1f;
        float _cellSize = defaultCellSize;
        int sizeAnimationTweenId = 0;

        public SideBySideExpandRoomViewSizes(GameObject parent, RoomConductor conductor, float sizeAnimationTime) {
            this.corners = new Rect[4];
            this.sides = new Rect[4];
            this.parent = parent;
            this.conductor = conductor;
            this.sizeAnimationTime = sizeAnimationTime;
        }

        public float cellSize {
            get {
                return _cellSize;
            }
        }

        public Vector2 sizeGeom {
            get {
                return this._sizeGeom;
            }
        }

        public Vector2 sizeCells {
            get {
                return this._sizeCells;
            }
        }

        public Vector2 maxSizeCells {
            get {
                return _maxSizeCells;
            }
        }

        /// <summary>
        /// Max size and cell size are stored on every call. The layout changes only when the cell
        /// count differs from the current one; an equal count returns without any callback.
        /// </summary>
        public void Update(RoomCoordinates maxSize, RoomCoordinates size, bool animate, float cellSize = defaultCellSize) {
            _maxSizeCells = new Vector2(maxSize.x, maxSize.y);
            _cellSize = cellSize;
            var size_ = new Vector2(size.x, size.y);
            if(_sizeCells != size_) {
                // Cancels the running tween so it never writes sizes in turn with a new tween or
                // after an update without animation.
                if(sizeAnimationTweenId != 0) {
                    LeanTween.cancel(sizeAnimationTweenId);
                    sizeAnimationTweenId = 0;
                }

                if(animate) {
                    // The new tween starts from the current in-between size.
                    sizeAnimationTweenId = LeanTween.value(parent, (newSize) => {
                        // Tween steps pass fractional cell counts, so sizeGeom and every rectangle
                        // change smoothly between the start and end sizes.
                        UpdateSizes(newSize);
                    }, this._sizeCells, size_, sizeAnimationTime).setOnComplete(() => {
                        UpdateSizesComplete();
                    }).id;
                } else {
                    UpdateSizes(size_);
                    UpdateSizesComplete();
                }
            }
        }

        /// <summary>
        /// Sides are indexed 0 low y, 1 high x, 2 high y, 3 low x, with the corners between them.
        /// For example, 9 cells at 0.1 gives sizeGeom 0.9 and xEnd 0.96. The corners then sit at
        /// (0,0), (0.96,0), (0.96,0.96) and (0,0.96), and side 0 spans x 0.06 to 0.96 and y 0 to
        /// 0.06.
        /// </summary>
        private void UpdateSizes(Vector2 size) {
            _sizeCells = size;
            _sizeGeom = new Vector2(size.x * cellSize, size.y * cellSize);
            for(var i = 0; i < 4; ++i) {
                // Rect is a struct, so writing through the array index changes the stored element,
                // not a copy.
                corners[i].width = wallWidth;
                corners[i].height = wallWidth;
            }

            float xEnd = wallWidth + sizeGeom.x;
            float yEnd = wallWidth + sizeGeom.y;
            corners[0].x = 0;
            corners[0].y = 0;
            corners[1].x = xEnd;
            corners[1].y = 0;
            corners[2].x = xEnd;
            corners[2].y = yEnd;
            corners[3].x = 0;
            corners[3].y = yEnd;

            sides[0].width = sides[2].width = sizeGeom.x;
            sides[0].height = sides[2].height = wallWidth;
            sides[1].width = sides[3].width = wallWidth;
            sides[1].height = sides[3].height = sizeGeom.y;
            sides[0].x = wallWidth; sides[0].y = 0;
            sides[1].x = xEnd; sides[1].y = wallWidth;
            sides[2].x = wallWidth; sides[2].y = yEnd;
            sides[3].x = 0; sides[3].y = wallWidth;

            if(animationUpdateCallback != null) animationUpdateCallback();
        }

        private void UpdateSizesComplete() {
            if(animationCompleteCallback != null) animationCompleteCallback();
        }

        /// <summary>
        /// Returns the midpoint of a side's outer edge, with y left at 0 for callers to set. With
        /// the example sizes, sides 0 to 3 give z 0, x 1.02, z 1.02 and x 0. Any other index
        /// returns the zero vector.
        /// </summary>
        public Vector3 GetOutsideWallPos(int idx)
        {
            var side = sides[idx];
            var pos = new Vector3();
            switch(idx)
            {
                case 0:
                    pos.x = side.center.x;
                    pos.z = side.yMin;
                    break;
                case 1:
                    pos.x = side.xMax;
                    pos.z = side.center.y;
                    break;
                case 2:
                    pos.x = side.center.x;
                    pos.z = side.yMax;
                    break;
                case 3:
                    pos.x = side.xMin;
                    pos.z = side.center.y;
                    break;
            }

            return pos;
        }
    }
}
