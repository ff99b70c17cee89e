/*
 * Drives a shop item's Animator from two write-only bound properties. Each setter defers its
 * Animator call through a coroutine that polls once per frame until the Animator reports
 * isInitialized. Both setters return early while the object is inactive in the hierarchy, because
 * a coroutine cannot be started then.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class SportResourcesShopItemView : MonoBehaviour
    {
        [SerializeField] protected Animator animator;
        
        /// <summary>
        /// Holds the pending ForceShowSkip wait so that a newer value can stop it. It is cleared
        /// once the bool has been applied.
        /// </summary>
        private IEnumerator forceShowCoroutine = null;

        [UsedImplicitly]
        public bool ForceShowSkip
        {
            set
            {
                if (gameObject.activeInHierarchy == false) return;
                if (forceShowCoroutine != null) StopCoroutine(forceShowCoroutine);
                forceShowCoroutine = WaitForAnimInited(animator, () =>
                {
                    animator.SetBool("forceShow", value);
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
                // Only true fires the trigger, and false does nothing. These waits are not
                // tracked, so repeated true values can each fire.
                if (value)
                {
                    if (gameObject.activeInHierarchy == false) return;
                    StartCoroutine(WaitForAnimInited(animator, () =>
                    {
                        animator.SetTrigger("animateShowing");
                    }));
                }
            }
        }

        private IEnumerator WaitForAnimInited(Animator anim, Action action) {
            while (!anim.isInitialized) {
                yield return null;
            }

            action.Invoke();
        }
    }
}
