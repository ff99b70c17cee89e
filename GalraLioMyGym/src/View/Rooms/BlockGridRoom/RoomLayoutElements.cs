/*
 * Serializable setup records for a block's grid position and for a border sector. EqualsTo matches
 * a sector by type, rotation, and position read as column and row.
 */
using System;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
	[Serializable]
	public struct BlockSetupInfo
	{
		public int x;
		public int y;
    
		public RoomCoordinates Coords => new RoomCoordinates(x, y);
	}

	[Serializable]
	public struct BorderSectorInfo
	{
		public BorderType Type;
		public Vector2 Position;
		public Rotation Rotation;

		public bool EqualsTo(BorderSector sector)
		{
			return Type == sector.Type && Rotation == sector.Rotation && Position.x.Equals(sector.Position.Column) &&
			       Position.y.Equals(sector.Position.Row);
		}
	}
}
