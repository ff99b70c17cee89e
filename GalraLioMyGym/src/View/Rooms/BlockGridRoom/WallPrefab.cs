/*
 * Serializable pairing of a BorderType with the WallPart prefab used for it.
 */
namespace GalraLio.MyGym.View.Rooms.BlockGridRoom {
	using Shared.Utils;
	using Walls;

	[System.Serializable]
	public struct WallPrefab {
		public BorderType border;
		public WallPart prefab;
	}
}
