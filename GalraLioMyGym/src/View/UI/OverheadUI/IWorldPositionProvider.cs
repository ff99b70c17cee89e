/*
 * Contract for an object that supplies a world position and has settable update and enabled flags.
 */
namespace GalraLio.MyGym.View.UI.OverheadUI {
	using UnityEngine;

	public interface IWorldPositionProvider {
		bool allowUpdate { get; set; }
		bool enabled { get; set; }

		Vector3 GetWorldPosition();
	}
}
