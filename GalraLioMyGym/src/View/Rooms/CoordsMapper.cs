/*
 * Converts positions between logic (cell) units and world units for a room, scaling X and Z by
 * `cellSize` and leaving height unscaled. `Update` fills cached scale vectors and their
 * reciprocals. Every conversion reads those caches, so `Update` must run first; before that the
 * scales are zero and every conversion returns zero. In the 2D variants, `Vector2.y` stands for
 * world Z. Grid lookups floor or round the scaled position. The `Align` variants offset by half an
 * oriented footprint, so a footprint's centre maps to its lowest cell and back.
 */
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms
{
    [System.Serializable]
    public struct CoordsMapper
    {
        /// <summary>
        /// Substituted by `Update` whenever `cellSize` is zero or negative.
        /// </summary>
        public static readonly float defaultCellSize = 0.1f;

        /// <summary>
        /// World units per cell along X and Z; height is not scaled by it.
        /// </summary>
        [Range(0.01f, 10)] public float cellSize;
        public bool flipX;
        public bool flipY;

        /// <summary>
        /// Cached by `Update`: (cellSize, 1, cellSize), plus its X/Z pair and their reciprocals.
        /// All stay zero until `Update` first runs.
        /// </summary>
        private Vector3 roomCoordsScale;
        private Vector2 roomCoordsScale2;
        private Vector3 invRoomCoordsScale;
        private Vector2 invRoomCoordsScale2;

        /// <summary>
        /// Without `force`, the caches are computed only on the first call, so changing `cellSize`
        /// later needs `Update(true)`. Example: cellSize 0.1 gives scale (0.1, 1, 0.1) and inverse
        /// (10, 1, 10).
        /// </summary>
        public void Update(bool force)
        {
            if (cellSize <= 0) {
                cellSize = defaultCellSize;
            }

            // A zero vector means "not yet computed". Once computed, y is 1, so the vector never
            // returns to zero.
            if (force || roomCoordsScale == Vector3.zero) {
                roomCoordsScale = new Vector3(
                    cellSize * 1f,
                    1f,
                    cellSize * 1f);

                roomCoordsScale2 = new Vector2(roomCoordsScale.x, roomCoordsScale.z);

                // Each zero component yields a zero reciprocal rather than infinity.
                invRoomCoordsScale = new Vector3(
                    roomCoordsScale.x != 0 ? 1f / roomCoordsScale.x : 0f,
                    roomCoordsScale.y != 0 ? 1f / roomCoordsScale.y : 0f,
                    roomCoordsScale.z != 0 ? 1f / roomCoordsScale.z : 0f);

                invRoomCoordsScale2 = new Vector2(invRoomCoordsScale.x, invRoomCoordsScale.z);
            }
        }

        public Vector3 ConvertPositionFromLogic(Vector3 posInLogicScale)
        {
            return Vector3.Scale(posInLogicScale, roomCoordsScale);
        }

        public Vector2 ConvertPositionFromLogic(Vector2 posInLogicScale)
        {
            return Vector2.Scale(posInLogicScale, roomCoordsScale2);
        }

        public Vector3 ConvertPositionToLogic(Vector3 posInWorldScale)
        {
            return Vector3.Scale(posInWorldScale, invRoomCoordsScale);
        }

        public Vector2 ConvertPositionToLogic(Vector2 posInWorldScale)
        {
            return Vector2.Scale(posInWorldScale, invRoomCoordsScale2);
        }

        public RoomCoordinates ConvertPositionToRoomCoordinates(Vector2 localPosInWorldScale)
        {
            // Flooring makes negative positions fall into the cell below: with cellSize 0.1, world
            // -0.05 becomes -0.5, which gives cell -1, not 0.
            var p = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y));
        }

        public RoomCoordinates ConvertPositionToRoomCoordinatesRounded(Vector2 localPosInWorldScale)
        {
            var p = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            // Picks the nearest grid line instead: with cellSize 0.1, world 0.26 becomes 2.6,
            // which gives 3.
            return new RoomCoordinates(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));
        }

        public RoomCoordinates ConvertPositionToRoomCoordinates(Vector3 localPosInWorldScale)
        {
            var p = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
            // World Z becomes the room's y coordinate; world height is ignored.
            return new RoomCoordinates(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.z));
        }

        public RoomCoordinates ConvertPositionToRoomCoordinatesRounded(Vector3 localPosInWorldScale)
        {
            var p = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
            return new RoomCoordinates(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.z));
        }

        public RoomCoordinates AlignPositionToRoomCoordinates(
            Vector2 localPosInWorldScale, RoomCoordinates orientedSize)
        {
            // Subtracting half the footprint turns a centre position into the footprint's lowest
            // cell. Example: cellSize 0.1, position (0.5, 0.5), size (2, 4) gives p = (5, 5) and
            // cell (4, 3).
            var p = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates(
                Mathf.FloorToInt(p.x - orientedSize.x * 0.5f), Mathf.FloorToInt(p.y - orientedSize.y * 0.5f));
        }

        public RoomCoordinates AlignPositionToRoomCoordinates(
            Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
        {
            // `shift` is in cell units, subtracted after scaling, and its z applies to the room's
            // y.
            var p = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates(
                Mathf.FloorToInt(p.x - orientedSize.x*0.5f - shift.x),
                Mathf.FloorToInt(p.y - orientedSize.y*0.5f - shift.z));
        }

        public RoomCoordinates AlignPositionToRoomCoordinatesRounded(
            Vector2 localPosInWorldScale, RoomCoordinates orientedSize)
        {
            var p = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates(
                Mathf.RoundToInt(p.x - orientedSize.x * 0.5f), Mathf.RoundToInt(p.y - orientedSize.y * 0.5f));
        }

        public RoomCoordinates AlignPositionToRoomCoordinatesRounded(
            Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
        {
            var p = Vector2.Scale(invRoomCoordsScale2, localPosInWorldScale);
            return new RoomCoordinates(
                Mathf.RoundToInt(p.x - orientedSize.x*0.5f - shift.x),
                Mathf.RoundToInt(p.y - orientedSize.y*0.5f - shift.z));
        }

        public RoomCoordinates AlignPositionToRoomCoordinatesRounded(
            Vector3 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
        {
            var p = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
            // `orientedSize.y` pairs with world Z, matching the 2D overloads.
            return new RoomCoordinates(
                Mathf.RoundToInt(p.x - orientedSize.x*0.5f - shift.x),
                Mathf.RoundToInt(p.z - orientedSize.y*0.5f - shift.z));
        }

        public Vector3 ConvertPositionFromRoomCooordinates(RoomCoordinates cellCoords)
        {
            // Gives the cell's lower corner at height 0.
            return Vector3.Scale(roomCoordsScale, new Vector3(cellCoords.x, 0, cellCoords.y));
        }

        public Vector2 ConvertPosition2DFromRoomCooordinates(RoomCoordinates cellCoords)
        {
            return Vector2.Scale(roomCoordsScale2, new Vector2(cellCoords.x, cellCoords.y));
        }

        public Vector3 AlignPositionFromCellCooordinates(RoomCoordinates cellCoords, RoomCoordinates orientedSize)
        {
            // Inverse of `AlignPositionToRoomCoordinates`: cell (4, 3), size (2, 4) and cellSize
            // 0.1 give (5, 0, 5) * 0.1 = (0.5, 0, 0.5), the footprint centre.
            return Vector3.Scale(roomCoordsScale, new Vector3(
                cellCoords.x + orientedSize.x * 0.5f, 0,
                cellCoords.y + orientedSize.y * 0.5f));
        }

        public Vector3 AlignPositionFromRoomCooordinates(RoomCoordinates cellCoords, 
            RoomCoordinates orientedSize, Vector3 shift)
        {
            // `shift.y` passes through the unscaled Y, so it becomes the world height unchanged.
            return Vector3.Scale(roomCoordsScale, new Vector3(
                cellCoords.x + orientedSize.x*0.5f + shift.x,
                shift.y,
                cellCoords.y + orientedSize.y*0.5f + shift.z));
        }

    }
}
