using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
	/// <summary>
	/// Turns itself off once none of the listed objects is active; it never turns itself back on.
	/// </summary>
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/Actions/Auto Disable When All Other Objects Disabled")]
	public class AutoDisableWhenAllOtherObjectsDisabled : MonoBehaviour
	{
		public GameObject[] otherObjects;
		
		// LateUpdate is called each frame, if the Behaviour is enabled.
		// LateUpdate is called after all Update functions have been called.
		private void LateUpdate()
		{
			if (otherObjects != null)
			{
				// Uses activeSelf, so an object hidden only through its parent still counts as
				// active; a null entry throws.
				var areAnyActive = otherObjects.Any(x => x.activeSelf);
				if (areAnyActive == false && gameObject.activeSelf)
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
}
