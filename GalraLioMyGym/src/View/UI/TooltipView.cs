/*
 * A single tooltip that places itself next to a target RectTransform in screen space. Show records
 * the target and moves the tooltip to the top of its siblings. If the tooltip was inactive, Show
 * also activates it fully transparent and starts a coroutine that makes it visible after a delay
 * and may then schedule an auto-hide. LateUpdate applies the position once after each Show, or on
 * every frame while the dynamic magnet is on. OnDisable cancels a pending auto-hide and resets
 * autoHideDelay and dynamicMagnet, so callers must set these again before each Show.
 */
using System.Collections;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class TooltipView : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the most recently awoken tooltip wins.
        /// </summary>
        public static TooltipView instance;


        /// <summary>
        /// A null title hides the title text object; any other value sets the text and shows it.
        /// </summary>
        public string title { set 
            { 
                if(value != null) genericView.SetText("titleText", value); 
                genericView.SetActive("titleText", value != null);
            } }
        public string description { set { genericView.SetText("descriptionText", value); } }


        public float delay { get; set; }
        public float autoHideDelay { get; set; }

        /// <summary>
        /// x widens the target's screen rect to the left and y widens it to the right before the
        /// tooltip is centred on it.
        /// </summary>
        public Vector2 magnetXMargin = Vector2.zero;
        public float screenMargin = 10;

        private RectTransform magnetTarget;
        private bool needUpdate;
        private bool dynamicMagnet;

        private Camera guiCamera;
        private CanvasGroup canvasGroup;

        private IEnumerator autoHideJob;

        private void Awake()
        {
            var canvas = ((RectTransform)transform).GetComponentInParent<Canvas>();
            guiCamera = canvas.worldCamera;

            canvasGroup = GetComponent<CanvasGroup>();

            instance = this;
        }

        private void OnDisable()
        {
            if(autoHideJob != null)
            {
                StopCoroutine(autoHideJob);
                autoHideJob = null;
            }

            autoHideDelay = 0;
            dynamicMagnet = false;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(RectTransform target, bool dynamicMagnet = false)
        {
            transform.SetAsLastSibling();

            MagnetTo(target, dynamicMagnet);

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                canvasGroup.alpha = 0;
                // A negative delay falls back to 0.5 seconds. Calling Show on a tooltip that is
                // already visible only moves it and does not restart the fade-in.
                StartCoroutine(ShowDelayed(delay >= 0 ? delay : 0.5f));
            }
        }

        private IEnumerator ShowDelayed(float delay)
        {
            // With a zero delay, the coroutine still waits one frame before the tooltip becomes
            // visible.
            if(delay > 0)
                yield return new WaitForSeconds(delay);
            else
                yield return null;

            canvasGroup.alpha = 1;

            if (autoHideDelay > 0)
            {
                autoHideJob = AutoHideJob(autoHideDelay);
                StartCoroutine(autoHideJob);
            }
        }

        private IEnumerator AutoHideJob(float hideDelay)
        {
            yield return new WaitForSeconds(hideDelay);
            // Cleared before Hide, so the OnDisable that Hide triggers does not call StopCoroutine
            // on this running coroutine.
            autoHideJob = null;

            Hide();
        }

        private void MagnetTo(RectTransform target, bool dynamicMagnet = false)
        {
            magnetTarget = target;
            needUpdate = true;
            this.dynamicMagnet = dynamicMagnet;
        }

        /// <summary>
        /// Runs after Update, so it sees target positions that were changed during this frame.
        /// </summary>
        public void LateUpdate()
        {
            if (dynamicMagnet || needUpdate)
            {
                needUpdate = false;
                UpdateMagnet();
            }
        }

        Rect RectTransformToScreenSpace(RectTransform rectTransform)
        {
            Vector3 min = rectTransform.TransformPoint(rectTransform.rect.min);
            Vector3 center = rectTransform.TransformPoint(rectTransform.rect.center);

            Vector2 minScreen = RectTransformUtility.WorldToScreenPoint(guiCamera, min);
            Vector2 centerScreen = RectTransformUtility.WorldToScreenPoint(guiCamera, center);

            // Size is twice the distance from the corner to the centre. For example, a corner at
            // (100,50) and a centre at (160,80) give a 120×60 rect.
            return new Rect(minScreen, (centerScreen - minScreen) * 2);
        }

        private void UpdateMagnet()
        {
            var targetSpace = RectTransformToScreenSpace(magnetTarget);
            var tooltipSpace = RectTransformToScreenSpace((RectTransform)transform);

            targetSpace.xMin -= magnetXMargin.x;
            targetSpace.xMax += magnetXMargin.y;

            // Keeps the tooltip screenMargin away from each side edge. For example, with width
            // 200, margin 10 and a target centre at 50, the test 50−100−10 is below 0, so x
            // becomes 110.
            float x = targetSpace.center.x;
            if (x - tooltipSpace.width / 2 - screenMargin < 0)
                x = tooltipSpace.width / 2 + screenMargin;
            if (x + tooltipSpace.width / 2 + screenMargin > Screen.width)
                x = Screen.width - tooltipSpace.width / 2 - screenMargin;

            // Places the tooltip above the target, or below it if the top edge would pass
            // Screen.height minus the margin. Nothing checks the bottom edge.
            float y = targetSpace.yMax + tooltipSpace.height / 2;
            if (y + tooltipSpace.height / 2 + screenMargin > Screen.height)
                y = targetSpace.yMin - tooltipSpace.height / 2;

            var position = new Vector2 { x = x, y = y };

            SetPositionInScreenSpace((RectTransform)transform, position);
        }

        private static void SetPositionInScreenSpace(RectTransform transform, Vector2 position)
        {
            var canvasSize = ((RectTransform)transform.GetComponentInParent<Canvas>().transform).rect.size;

            // Converts a pixel position into an offset from the screen centre, then scales it into
            // canvas units. For example, on a 1600×900 screen with an 800×450 canvas, (1200,450)
            // becomes (400,0), then (200,0).
            position.x -= Screen.width / 2f;
            position.y -= Screen.height / 2f;

            position.x *= canvasSize.x / Screen.width;
            position.y *= canvasSize.y / Screen.height;

            transform.anchoredPosition = position;
        }
	}
}
