using GalraLio.MyGym.View.Actions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    /// <summary>
    /// A bar juice cloud component for the Overhead UI.
    /// It is dialog text dashed line that shows when user clicks on a juicy building.
    /// It holds a reference to an image which is the cloud. It renders when active and has awake/hide animations for the cloud.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Bar Juice Cloud View Item")]
    public class BarJuiceCloudViewItem : MonoBehaviour
    {
        private LeanTweenTransform leanTweenTransform;

        private Image img_;
        private Image img
        {
            get
            {
                if (img_ == null)
                {
                    img_ = GetComponent<Image>();
                }
                return img_;
            }
        }

        /// <summary>
        /// This defines whether the bar juice cloud is visible in the UI.
        /// Setting this value determines whether the GameObject is set active and animated in or out.
        /// </summary>
        public bool visibility
        {
            get { return gameObject.activeSelf; }
            set { SetVisibility(value); }
        }

        public Sprite sprite { set { img.sprite = value; } }

        public Rect rect { get { return img.rectTransform.rect; } }

        /// <summary>
        /// Reads the duration of the same tween that VisibilityTurnedOff runs.
        /// </summary>
        public float hideTime { get { return leanTweenTransform.tweens[1].time; } }


        public float idleTweenDuration = 2f;
        public Vector3 idleTweenScale = Vector3.one * 0.7f;
        [HideInInspector] public float idleTweenDelay;
        private LTDescr tween;
        private bool visibilityRequested;

        private void Awake()
        {
            leanTweenTransform = GetComponentInChildren<LeanTweenTransform>();
            // The hide tween deactivates the object only when it finishes. Until then, visibility
            // still reads true, because it follows activeSelf.
            leanTweenTransform.tweens[1].onComplete.AddListener(VisibilityTurnedOffAnimEnded);
        }

        private void Start()
        {
            // Start in an invisible state unless it has already been shown
            if (!visibilityRequested)
            {
                gameObject.SetActive(false);
            }
        }

        private void SetVisibility(bool value)
        {
            if (visibilityRequested != value)
            {
                visibilityRequested = value;
                if (value)
                {
                    VisibilityTurnedOn();
                }
                else
                {
                    VisibilityTurnedOff();
                }
            }
        }

        private void VisibilityTurnedOn()
        {
            // The cloud ends up active at full scale.
            LeanTween.cancel(leanTweenTransform.gameObject);
            transform.localScale = Vector3.zero;
            gameObject.SetActive(true);
            transform.localScale = Vector3.one;
        }

        public void ResetIdleAnimation()
        {
            if (tween != null)
            {
                // Resets the previous loop so two scale tweens never run on the object at once.
                tween.reset();
            }
            // The ping-pong runs between full scale and idleTweenScale, which defaults to 0.7, so
            // it has to start from 1.
            transform.localScale = Vector3.one;
            tween = LeanTween.scale(gameObject, idleTweenScale, idleTweenDuration)
                .setLoopPingPong();
            tween.delay = idleTweenDelay;
        }

        private void VisibilityTurnedOff()
        {
            if (tween != null)
            {
                // Stops the idle loop so it does not fight the hide tween over the scale.
                tween.reset();
                tween = null;
            }
            // Deactivation is deferred to VisibilityTurnedOffAnimEnded.
            leanTweenTransform.RunTween(1);
        }

        private void VisibilityTurnedOffAnimEnded()
        {
            if (!visibilityRequested)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
