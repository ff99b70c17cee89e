/*
 * Contract for floor painting with staged changes: paint tiles, then Commit to take the recorded
 * steps or Revert to undo them. It also covers tile selection and tile-to-world conversion.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityToolbag;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
	public interface IFloorBuilder
	{
		FloorBuilderModeType Mode { set; }
		RectTransform FloorParent { get; }
		void Reset();
		void PaintTile(RoomCoordinates coordinates, Identifiable<Sprite> floor, bool animate = false);
		Vector3 RoomCoordinatesToWorldPosition(RoomCoordinates coordinates);
		RoomCoordinates SelectedTile { get; }
		void Select(RoomCoordinates tile);
		void Revert();
		List<FloorPaintStep> Commit();
	}
}
