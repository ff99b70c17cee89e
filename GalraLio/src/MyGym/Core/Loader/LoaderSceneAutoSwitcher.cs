/*
 * Destroys its own GameObject as soon as Unity wakes the component.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core.Loader {
	[AddComponentMenu("Kingdom/Core/Loader Scene Auto Switcher")]
	[DisallowMultipleComponent]
	public class LoaderSceneAutoSwitcher : MonoBehaviour {

		private void Awake() {
			Destroy(gameObject);
		}
	}
}
