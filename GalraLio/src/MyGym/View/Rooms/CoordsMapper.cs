/*
 * Converts between positions on the x-z floor plane and integer room cells, using one scale per
 * axis. That scale is the cell size with an optional sign flip on x and on z, and 1 on y. Update
 * builds the scale and its inverse; until it runs, both are zero, so every conversion returns
 * zero. Methods that convert from logic or room coordinates multiply by the scale. Methods that
 * convert to them multiply by the inverse, then floor or round. Align variants offset by half a
 * footprint, so a world position refers to an object's centre and a cell to its lower corner.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using UnityEngine;


namespace GalraLio.MyGym.View.Rooms
{
	/// <summary>
	/// Convering 3D actors' and 2D cell positions to unified coordinates
	/// </summary>
	[System.Serializable]
	public struct CoordsMapper
	{
		/// <summary>
		/// Used in place of cellSize whenever cellSize is zero or negative.
		/// </summary>
		public static readonly float defaultCellSize = 0.1f;

		/// <summary>
		/// Range limits only what the Inspector lets you enter; Update still guards against
		/// non-positive values set from code.
		/// </summary>
		[Range(0.01f, 10.0f)]
		public float	cellSize; // x-z plane

		/// <summary>
		/// flipX negates world x; flipY negates world z, which is the room's second coordinate.
		/// </summary>
		public bool		flipX;
		public bool		flipY;


		/// <summary>
		/// World units per logic unit on each axis; y stays 1 so height passes through unchanged,
		/// and the 2D copy holds x and z.
		/// </summary>
		private Vector3 roomCoordsScale;
		private Vector2 roomCoordsScale2;

		/// <summary>
		/// Reciprocals of the scale, with a zero component mapped to zero instead of infinity.
		/// </summary>
		private Vector3 invRoomCoordsScale;
		private Vector2 invRoomCoordsScale2;


		/// <summary>
		/// Rebuilds only when forced or never built, so changing cellSize or a flip later takes
		/// effect only with force set to true. Example: cellSize 0.5 with flipX gives scale (-0.5,
		/// 1, 0.5) and inverse (-2, 1, 2).
		/// </summary>
		public void Update(bool force)
		{
			if (cellSize <= 0.0f)
			{
				cellSize = defaultCellSize;
			}

			// A zero scale means Update has not built the vectors yet.
			if (force || roomCoordsScale == Vector3.zero)
			{
				roomCoordsScale		= new Vector3(cellSize * (flipX ? -1 : 1), 1.0f, cellSize * (flipY ? -1 : 1));
				roomCoordsScale2	= new Vector2(roomCoordsScale.x, roomCoordsScale.z);

				invRoomCoordsScale	= new Vector3(roomCoordsScale.x == 0.0f ? 0.0f : 1.0f / roomCoordsScale.x, roomCoordsScale.y == 0.0f ? 0.0f : 1.0f / roomCoordsScale.y, roomCoordsScale.z == 0.0f ? 0.0f : 1.0f / roomCoordsScale.z);
				invRoomCoordsScale2	= new Vector2(invRoomCoordsScale.x, invRoomCoordsScale.z);
			}
		}

		/// <summary>
		/// Converts position in logic coordiantes space to the world coordinate space
		/// world = logic * scale
		/// </summary>
		public Vector3 ConvertPositionFromLogic(Vector3 posInLogicScale)
		{
			return Vector3.Scale(posInLogicScale, roomCoordsScale);
		}

		public Vector2 ConvertPositionFromLogic(Vector2 posInLogicScale)
		{
			// The Vector2 converts implicitly to a Vector3 with z 0, and the product converts back
			// by dropping z; the same holds for the other 2D overloads below.
			return Vector3.Scale(posInLogicScale, roomCoordsScale2);
		}

		/// <summary>
		/// Converts position in world coordiantes space to the logic coordinate space
		/// logic = world / scale (or world * 1/scale)
		/// </summary>
		public Vector3 ConvertPositionToLogic(Vector3 posInWorldScale)
		{
			return Vector3.Scale(posInWorldScale, invRoomCoordsScale);
		}

		public Vector2 ConvertPositionToLogic(Vector2 posInWorldScale)
		{
			return Vector3.Scale(posInWorldScale, invRoomCoordsScale2);
		}

		public RoomCoordinates ConvertPositionToRoomCoordinates(Vector2 localPosInWorldScale)
		{
			// Floor picks the cell that contains the point, so negative values go down. With cell
			// size 0.1, world x of -0.05 gives -0.5, which becomes cell -1.
			Vector2 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale2, localPosInWorldScale);
			return new RoomCoordinates(Mathf.FloorToInt(unalignedLogicPos.x), Mathf.FloorToInt(unalignedLogicPos.y));
		}

		public RoomCoordinates ConvertPositionToRoomCoordinatesRounded(Vector2 localPosInWorldScale)
		{
			// Rounds to the nearest grid line instead of the containing cell: 0.26 / 0.1 = 2.6
			// gives 3. Mathf.RoundToInt sends exact halves to the even integer.
			Vector2 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale2, localPosInWorldScale);
			return new RoomCoordinates(Mathf.RoundToInt(unalignedLogicPos.x), Mathf.RoundToInt(unalignedLogicPos.y));
		}

		public RoomCoordinates ConvertPositionToRoomCoordinates(Vector3 localPosInWorldScale)
		{
			// Reads world x and z; the y value does not affect the cell.
			Vector3 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
			return new RoomCoordinates(Mathf.FloorToInt(unalignedLogicPos.x), Mathf.FloorToInt(unalignedLogicPos.z));
		}

		public RoomCoordinates ConvertPositionToRoomCoordinatesRounded(Vector3 localPosInWorldScale)
		{
			Vector3 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
			return new RoomCoordinates(Mathf.RoundToInt(unalignedLogicPos.x), Mathf.RoundToInt(unalignedLogicPos.z));
		}

		public RoomCoordinates AlignPositionToRoomCoordinates(Vector2 localPosInWorldScale, RoomCoordinates orientedSize)
		{
			// Subtracting half the footprint turns a centre position into its lower corner cell.
			// With cell 0.1, size (3,2) and world (0.5,0.4), logic (5,4) becomes (3.5,3), which
			// floors to cell (3,3).
			Vector2 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale2, localPosInWorldScale);
			return new RoomCoordinates(Mathf.FloorToInt(unalignedLogicPos.x - orientedSize.x * 0.5f), Mathf.FloorToInt(unalignedLogicPos.y - orientedSize.y * 0.5f));
		}

		public RoomCoordinates AlignPositionToRoomCoordinates(Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
		{
			Vector2 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale2, localPosInWorldScale);
			// shift is subtracted after scaling, so it is in logic units; its x and z are used and
			// its y is ignored.
			return new RoomCoordinates(Mathf.FloorToInt(unalignedLogicPos.x - orientedSize.x * 0.5f - shift.x), Mathf.FloorToInt(unalignedLogicPos.y - orientedSize.y * 0.5f - shift.z));
		}

		public RoomCoordinates AlignPositionToRoomCoordinatesRounded(Vector2 localPosInWorldScale, RoomCoordinates orientedSize)
		{
			Vector2 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale2, localPosInWorldScale);
			return new RoomCoordinates(Mathf.RoundToInt(unalignedLogicPos.x - orientedSize.x * 0.5f), Mathf.RoundToInt(unalignedLogicPos.y - orientedSize.y * 0.5f));
		}

		public RoomCoordinates AlignPositionToRoomCoordinatesRounded(Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
		{
			Vector2 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale2, localPosInWorldScale);
			return new RoomCoordinates(Mathf.RoundToInt(unalignedLogicPos.x - orientedSize.x * 0.5f - shift.x), Mathf.RoundToInt(unalignedLogicPos.y - orientedSize.y * 0.5f - shift.z));
		}

		public RoomCoordinates AlignPositionToRoomCoordinates(Vector3 localPosInWorldScale, RoomCoordinates orientedSize)
		{
			// Same as the 2D form, but the room's second coordinate comes from world z.
			Vector3 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
			return new RoomCoordinates(Mathf.FloorToInt(unalignedLogicPos.x - orientedSize.x * 0.5f), Mathf.FloorToInt(unalignedLogicPos.z - orientedSize.y * 0.5f));
		}

		public RoomCoordinates AlignPositionToRoomCoordinates(Vector3 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
		{
			Vector3 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
			return new RoomCoordinates(Mathf.FloorToInt(unalignedLogicPos.x - orientedSize.x * 0.5f - shift.x), Mathf.FloorToInt(unalignedLogicPos.z - orientedSize.y * 0.5f - shift.z));
		}

		public RoomCoordinates AlignPositionToRoomCoordinatesRounded(Vector3 localPosInWorldScale, RoomCoordinates orientedSize)
		{
			Vector3 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
			return new RoomCoordinates(Mathf.RoundToInt(unalignedLogicPos.x - orientedSize.x * 0.5f), Mathf.RoundToInt(unalignedLogicPos.z - orientedSize.y * 0.5f));
		}

		public RoomCoordinates AlignPositionToRoomCoordinatesRounded(Vector3 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift)
		{
			Vector3 unalignedLogicPos = Vector3.Scale(invRoomCoordsScale, localPosInWorldScale);
			return new RoomCoordinates(Mathf.RoundToInt(unalignedLogicPos.x - orientedSize.x * 0.5f - shift.x), Mathf.RoundToInt(unalignedLogicPos.z - orientedSize.y * 0.5f - shift.z));
		}

		/// <summary>
		/// Converts position in room coordinates space to the world coordinate space
		/// world = logic * scale
		/// </summary>
		public Vector3 ConvertPositionFromRoomCooordinates(RoomCoordinates cellCoords)
		{
			// The room's second coordinate maps to world z, and the height is 0.
			return Vector3.Scale(roomCoordsScale, new Vector3(cellCoords.x, 0.0f, cellCoords.y));
		}

		public Vector2 ConvertPosition2DFromRoomCooordinates(RoomCoordinates cellCoords)
		{
			return Vector2.Scale(roomCoordsScale2, new Vector2(cellCoords.x, cellCoords.y));
		}

		public Vector3 AlignPositionFromCellCooordinates(RoomCoordinates cellCoords, RoomCoordinates orientedSize)
		{
			// Reverses the align-to-room step. Cell (3,3) with size (3,2) and cell size 0.1 gives
			// world (0.45, 0, 0.4), the centre of the footprint.
			return Vector3.Scale(roomCoordsScale, new Vector3(cellCoords.x + orientedSize.x * 0.5f, 0.0f, cellCoords.y + orientedSize.y * 0.5f));
		}

		public Vector3 AlignPositionFromRoomCooordinates(RoomCoordinates cellCoords, RoomCoordinates orientedSize, Vector3 shift)
		{
			// shift is added before scaling, so it is in logic units; shift.y is multiplied by the
			// y scale of 1 and becomes the world height.
			return Vector3.Scale(roomCoordsScale, new Vector3(cellCoords.x + orientedSize.x * 0.5f + shift.x, shift.y, cellCoords.y + orientedSize.y * 0.5f + shift.z));
		}
	}
}
