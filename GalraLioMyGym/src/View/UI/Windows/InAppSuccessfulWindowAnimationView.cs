/*
 * Plays a two-stage reveal on four animators. The ribbon goes first; after 0.7 seconds the item,
 * the background glow and the bottom line start together. The view exposes itself through a
 * bindable property, so bound code can reach StartAnimation.
 */
using System.Collections;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public sealed class InAppSuccessfulWindowAnimationView : MonoBehaviour
    {
        const float AnimationTime = 0.7f;

        [SerializeField] Animator _backgroundAnimator;
        [SerializeField] Animator _bottomAnimator;
        [SerializeField] Animator _ribbonAnimator;
        [SerializeField] Animator _itemAnimator;

        [Binding]
        // ReSharper disable once UnusedMember.Global
        public InAppSuccessfulWindowAnimationView AnimationView => this;

        public void StartAnimation()
        {
            StartCoroutine(ShowAnimation());
        }

        /// <summary>
        /// The item object stays hidden through the ribbon stage, so it only appears when its own
        /// trigger fires.
        /// </summary>
        IEnumerator ShowAnimation()
        {
            _itemAnimator.gameObject.SetActive(false);
            _ribbonAnimator.SetTrigger("ShowRibbon");
            yield return new WaitForSeconds(AnimationTime);
            _itemAnimator.gameObject.SetActive(true);
            _itemAnimator.SetTrigger("ShowItem");
            _backgroundAnimator.SetTrigger("ShowGlow");
            _bottomAnimator.SetTrigger("ShowLine");
        }
    }
}
