/*
 * Animates a storage item when edit mode is toggled through UnityWeld binding. Turning edit mode
 * on pops the sell button in and starts an endless shake of the icon. Turning it off shrinks the
 * button away, stops the shake and eases the icon back upright. Each button animation gets a
 * random delay so that items do not all move together.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Logic.Storables.Views
{
    public class StorageItemView : MonoBehaviour
    {
        #region INSPECTOR_FIELDS

        [UsedImplicitly]
        [EditorAssigned]
        [SerializeField]
        private Button sellButton;

        [UsedImplicitly]
        [EditorAssigned]
        [SerializeField]
        private float amplitude = 3.0f;

        [UsedImplicitly]
        [EditorAssigned]
        [SerializeField]
        private int vibrato = 9;

        [UsedImplicitly]
        [EditorAssigned]
        [SerializeField]
        private float duration = 10.0f;

        [UsedImplicitly]
        [EditorAssigned]
        [SerializeField]
        private Image icon;

        #endregion

        /// <summary>
        /// Endless shake started in edit mode; it is null when not shaking, which guards the stop
        /// branch.
        /// </summary>
        private Tweener shakeTween;

        #region BINDING

        [Binding]
        public bool EditMode
        {
            set
            {
                if (value)
                {
                    sellButton.gameObject.SetActive(true);
                    // From() animates from zero up to the current scale, which the off branch
                    // restores to one; the random delay falls between 0 and 0.15 s.
                    sellButton.transform.DOScale(Vector3.zero, 0.25f)
                              .From()
                              .SetEase(Ease.OutBack)
                              .SetDelay(Random.value * .15f);

                    // Kills every tween on the icon transform, including a running reset rotation,
                    // before a new shake starts.
                    DOTween.Kill(icon.transform);
                    shakeTween =  icon.transform.DOShakeRotation(duration, Vector3.forward * amplitude, vibrato, 90f, false)
                                .SetLoops(-1, LoopType.Incremental);
                }
                else
                {
                    sellButton.transform.DOScale(Vector3.zero, 0.25f)
                              .SetDelay(Random.value * .15f)
                              .OnComplete(() =>
                              {
                                  sellButton.transform.localScale = Vector3.one;
                                  sellButton.gameObject.SetActive(false);
                              });

                    if(shakeTween != null)
                    {
                        shakeTween.Kill();
                        shakeTween = null;
                        icon.transform.DORotate(Vector3.zero, 0.1f);
                    }
                }
            }
        }

        #endregion
    }
}
