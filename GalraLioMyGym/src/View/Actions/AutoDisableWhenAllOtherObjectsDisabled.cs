/*
 * Each frame after updates, hides this GameObject once no listed object is active by its own flag.
 * It never turns itself back on.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
	[AddComponentMenu("Kingdom/View/Actions/Auto Disable When All Other Objects Disabled")]
	[DisallowMultipleComponent]
	public class AutoDisableWhenAllOtherObjectsDisabled : MonoBehaviour
	{
		public GameObject[] otherObjects;
		
		private void LateUpdate()
		{
			if (otherObjects == null)
			{
				return;
			}

			// An empty array leaves this false, so the object hides itself.
			bool anyActive = false;
			for (int i = 0; i < otherObjects.Length; i++)
			{
				var go = otherObjects[i];
				if ( go.activeSelf)
				{
					anyActive = true;
					break;
				}
			}

			if (otherObjects != null && !anyActive && gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
