/*
 * One image in the juice cloud. Visibility shows the image at once but hides it through the second
 * tween of its LeanTweenTransform, and a looping scale tween gives it an idle pulse.
 * visibilityRequested keeps the last request apart from activeSelf, because a hidden image stays
 * active until its hide tween ends. The object is deactivated only if hiding is still what was
 * requested at that point.
 */
using GalraLio.MyGym.View.Actions;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Bar Juice Cloud View Item")]
    [DisallowMultipleComponent]
    public class BarJuiceCloudViewItem : MonoBehaviour
    {
        public float    idleTweenDuration = 2;
        public Vector3  idleTweenScale    = Vector3.one * 0.7f;
        /// <summary>
        /// Found in children in Awake. Its tweens[1] is the hide animation used by hideTime and
        /// VisibilityTurnedOff.
        /// </summary>
        private LeanTweenTransform leanTweenTransform;
        private Image img_;

        [HideInInspector]
        public float idleTweenDelay;
        /// <summary>
        /// The looping idle tween. It is set to null when the image is hidden.
        /// </summary>
        private LTDescr tween;
        private bool visibilityRequested;

        private Image img {
            get
            {
                if(img_ == null)
                    img_ = GetComponent<Image>();
                return img_;
            }
        }

        public bool visibility {
            get  
            {
                return gameObject.activeSelf;
            }
            set
            {
                SetVisibility(value);
            }
		}
		
        public Sprite sprite {
            set
            {
                img.sprite = value;
            }
		}
        public Rect rect {
            get
            {
                return img.rectTransform.rect;
            }
        }
        public float hideTime {
            get
            {
                return leanTweenTransform.tweens[1].time;
            }
        }
        
        private void Awake()
        {
            leanTweenTransform = GetComponentInChildren<LeanTweenTransform>();
            // When the hide tween completes, the object is deactivated unless it was shown again
            // in the meantime.
            leanTweenTransform.tweens[1].onComplete.AddListener(VisibilityTurnedOffAnimEnded);
        }

        private void Start()
        {
            // Items start hidden and are shown only through visibility, unless already shown.
            if (!visibilityRequested)
                gameObject.SetActive(false);
        }
        private void SetVisibility(bool value)
        {
            // Compares against the last request, so hiding an item whose hide tween is still
            // running does not restart it, and showing it again is not ignored.
            if (visibilityRequested == value)
				return;
            visibilityRequested = value;

            if (value)
                VisibilityTurnedOn();
            else
                VisibilityTurnedOff();
        }

        private void VisibilityTurnedOn()
        {
            // Cancels any running hide tween on the tween object before the image is shown again.
            LeanTween.cancel(leanTweenTransform.gameObject);
            transform.localScale = Vector3.zero;
            gameObject.SetActive(true);
            transform.localScale = Vector3.one;
        }
        /// <summary>
        /// Resets the previous idle tween, then scales from one to idleTweenScale over
        /// idleTweenDuration. The tween ping-pongs forever, starting after idleTweenDelay.
        /// </summary>
        public void ResetIdleAnimation()
        {
            if (tween != null)
            {
                tween.reset();
            }

            transform.localScale = Vector3.one;
            tween        = LeanTween.scale(gameObject, idleTweenScale, idleTweenDuration).setLoopPingPong();
            tween.delay  = idleTweenDelay;
        }

        private void VisibilityTurnedOff()
        {
            if (tween != null)
            {
                tween.reset();
                tween = null;
            }

            leanTweenTransform.RunTween(1);
        }

        private void VisibilityTurnedOffAnimEnded()
        {
            // Guards against a show request that arrived while the hide tween was still running.
            if (!visibilityRequested)
                gameObject.SetActive(false);
        }
	}
}
