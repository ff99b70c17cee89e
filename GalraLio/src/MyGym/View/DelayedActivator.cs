/*
 * Activates objectToActivate at Start: at once when activationDelay is zero or less, otherwise
 * through a coroutine after that many seconds.
 */
using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.View
{
	[AddComponentMenu("Kingdom/View/Actions/Delayed Activator")]
	public class DelayedActivator : MonoBehaviour
	{
		[SerializeField] protected GameObject objectToActivate;
		[SerializeField] protected float activationDelay = 1.0f;

		private void Start()
		{
			if (objectToActivate != null)
			{
				if (activationDelay > 0.0f)
				{
					StartCoroutine(ActivateJob());
				}
				else
				{
					objectToActivate.SetActive(true);
				}
			}
		}

		private IEnumerator ActivateJob()
		{
			if (activationDelay > 0.0f)
			{
				yield return new WaitForSeconds(activationDelay);
			}

			// Checked again because the target may have been destroyed during the wait.
			if (objectToActivate != null)
			{
				objectToActivate.SetActive(true);
			}
		}
	}
}
