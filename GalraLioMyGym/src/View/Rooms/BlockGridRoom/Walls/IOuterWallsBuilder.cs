/*
 * Contract for building and painting the outer walls of a block grid.
 */
namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls {
	using UnityEngine;
	using Shared.Utils;
	using System.Collections.Generic;

	/// <summary>
	/// BuildWalls takes the blocks' root Transform and their runtime data and exposes the result as
	/// Sectors. Painting works through Select, Paint, Revert and Commit, and Commit returns the
	/// list of paint steps.
	/// </summary>
	public interface IOuterWallsBuilder {
		void BuildWalls(Transform blocksRoot, List<BlockRuntimeData> blocks, bool animate);
		List<WallSector> Sectors { get; }
		void Paint(WallSector sector, Identifiable<Sprite> sprite, bool animate = true, bool addToStage = true);

		void Select(WallSector sector);
		WallSector SelectedSector { get; }
		void Deselect();
		void Revert();

		List<WallPaintStep> Commit();
	}
}
