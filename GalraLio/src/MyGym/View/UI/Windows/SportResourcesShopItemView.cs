/*
 * Drives an Animator from two write-only properties. Each animator call waits in a coroutine that
 * polls once per frame until the Animator reports it is initialized. Setting ForceShowSkip stops
 * any pending force-show wait first, so only the latest value lands. ShowSkip fires its trigger
 * only for true and never cancels earlier waits. Both setters do nothing while the object is
 * inactive in the hierarchy.
 */
using System.Collections;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.View;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class SportResourcesShopItemView : MonoBehaviour
	{
		#region Fields and Properties
		[UsedImplicitly]
		public bool ForceShowSkip
		{
			set
			{
				if (!gameObject.activeInHierarchy) { return; }

				if (forceShowCoroutine != null)
					StopCoroutine(forceShowCoroutine);

				forceShowCoroutine = WaitForAnimInited(animator, () =>
				{
					animator.SetBool("forceShow", value);
					// Clearing the field once the value is applied stops a later set from trying
					// to stop a coroutine that has already finished.
					forceShowCoroutine = null;
				});

				StartCoroutine(forceShowCoroutine);
			}            
		}

		[UsedImplicitly]
		public bool ShowSkip
		{
            set
            {
                if (!value) return;
				if (!gameObject.activeInHierarchy) { return; }
                StartCoroutine(WaitForAnimInited(animator, () =>
                {
                    animator.SetTrigger("animateShowing");
                }));
            }
		}

		#endregion

		#region Internal Properties
		[SerializeField] protected Animator animator;

        private IEnumerator forceShowCoroutine;
		#endregion

		#region private api
        private IEnumerator WaitForAnimInited(Animator anim, System.Action action)
        {
            while (!anim.isInitialized)
            {
                yield return null;
            }
            action(); 
        }

		#endregion
	}
}
