/*
 * Runs the tutorial overlay: hint text panels, a modal message, and a highlight rectangle framed
 * by four shadow panels around a center panel. The rectangle comes from a nested targeter that
 * tracks a world position projected through the main camera, a UI RectTransform, or a fixed zero
 * rect. While the rectangle is shown, Update polls the targeter every frame and lays out the
 * panels again only when the center or size changed. Awake caches the parts and creates the
 * targeter, so it must run before any Show method.
 */
using System;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class TutorialMsgView : UIBaseView
    {
        public TutorialModalMsgView modalMsgView;
        public UnityEvent onHideHandler = new UnityEvent();

        private TutorialShadowTargeter shadowTargeter;
        private bool isRectShowingBuffer;
        private RectTransform leftPart;
        private RectTransform rightPart;
        private RectTransform topPart;
        private RectTransform bottomPart;
        private RectTransform centerPart;
        private Color defaultColor;
        
        public override WindowTypes Type { get { return WindowTypes.TutorialMsg; } }

        /// <summary>
        /// Turning the rectangle on lays out the panels before rectRoot is activated, so the panels
        /// never appear with stale geometry. Turning it off only deactivates them.
        /// </summary>
        private bool isRectShowing
        {
            get { return isRectShowingBuffer; }
            set
            {
                if (value)
                {
                    UpdateShadowRect();
                }

                genericView.SetActive("rectRoot", value);
                isRectShowingBuffer = value;
            }
        }

        /// <summary>
        /// Both texts get the message; ShowTextHint then decides which panel is visible.
        /// </summary>
        private string content
        {
            set
            {
                genericView.SetText("descriptionTextLeft", value);
                genericView.SetText("descriptionTextRight", value);
            }
        }

        protected override void Awake()
        {
            leftPart = genericView.GetComponent<RectTransform>("leftShadowPart");
            rightPart = genericView.GetComponent<RectTransform>("rightShadowPart");
            topPart = genericView.GetComponent<RectTransform>("topShadowPart");
            bottomPart = genericView.GetComponent<RectTransform>("bottomShadowPart");
            centerPart = genericView.GetComponent<RectTransform>("centerShadowPart");
            // The left part's starting colour is cached as the shadow colour SetShadowVisibility
            // restores.
            defaultColor = leftPart.GetComponent<Image>().color;

            isRectShowing = false;
            shadowTargeter = new TutorialShadowTargeter(GetComponent<RectTransform>(), Camera.main);
            // The modal view is searched under the parent, inactive objects included, and its hide
            // is forwarded through onHideHandler.
            modalMsgView = transform.parent.GetComponentInChildren<TutorialModalMsgView>(true);
            modalMsgView.OnHideHandler.AddListener(() => { onHideHandler.Invoke(); });
        }

        public void ShowTextHint(string message, bool anchoredAtLeftSide)
        {
            content = message;

            genericView.SetActive("messagePanelLeft", anchoredAtLeftSide);
            genericView.SetActive("messagePanelRight", !anchoredAtLeftSide);
        }

        public void ShowModalMessage(string title, string message)
        {
            modalMsgView.title = title;
            modalMsgView.content = message;
            modalMsgView.Show();
        }

        public void HideTextHint()
        {
            genericView.SetActive("messagePanelLeft", false);
            genericView.SetActive("messagePanelRight", false);
        }

        /// <summary>
        /// rectTargetSize is used as a half-extent, because UpdateShadowRect adds and subtracts
        /// rectSize from the center. The two anchoredPosition steps cancel out, so the net position
        /// is unchanged.
        /// </summary>
        public void ShowRectAt(IWorldPositionProvider provider, Vector2 rectTargetSize, Vector2 rectTargetOffset, bool isShadowVisible)
        {
            shadowTargeter.SetTarget(provider, rectTargetSize, rectTargetOffset);
            isRectShowing = true;
            SetShadowVisibility(isShadowVisible);

            RectTransform playerCanvasTransform = GetComponent<RectTransform>();
            playerCanvasTransform.anchoredPosition += Vector2.one;
            playerCanvasTransform.anchoredPosition -= Vector2.one;
        }
        
        /// <summary>
        /// Center and size are both zero, so the right shadow part spans the whole root and every
        /// other part has zero width or height.
        /// </summary>
        public void ShowBlockRect(bool isShadowVisible)
        {
            shadowTargeter.SetTarget();
            isRectShowing = true;
            SetShadowVisibility(isShadowVisible);
        }

        public void ShowRectAt(RectTransform rectTransform, bool isShadowVisible)
        {
            shadowTargeter.SetTarget(rectTransform);
            isRectShowing = true;
            SetShadowVisibility(isShadowVisible);
        }
        
        /// <summary>
        /// The four sides use the cached shadow colour and the center uses opaque white. Hiding
        /// makes all five fully transparent.
        /// </summary>
        private void SetShadowVisibility(bool isShadowVisible)
        {
            var targetColor = isShadowVisible 
                ? defaultColor 
                : new Color(0, 0, 0, 0);
            
            leftPart.GetComponent<Image>().color = targetColor;
            rightPart.GetComponent<Image>().color = targetColor;
            topPart.GetComponent<Image>().color = targetColor;
            bottomPart.GetComponent<Image>().color = targetColor;
            centerPart.GetComponent<Image>().color = isShadowVisible ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 0);
        }

        public void HideRect()
        {
            isRectShowing = false;
        }

        private void Update()
        {
            if (!isRectShowing)
            {
                return;
            }

            UpdateShadowRect();
        }

        /// <summary>
        /// Works in root-local units with a bottom-left origin. For example, a root of 1000x600,
        /// center (500,300) and half-size (100,50) give corners (400,250) and (600,350). The left
        /// part is then 400 wide at full height, the right part starts at x 600 and is 400 wide,
        /// the bottom part is 200x250, the top part starts at (400,350) and is 200x250, and the
        /// center is 200x100.
        /// </summary>
        private void UpdateShadowRect()
        {
            if (!shadowTargeter.WasUpdated())
            {
                return;
            }

            Vector2 center = shadowTargeter.rectScreenCenter;
            Vector2 halfSize = shadowTargeter.rectSize;

            Vector2 rootSize = GetComponent<RectTransform>().rect.size;

            Vector2 leftCorner = center - halfSize;
            Vector2 rightCorner = center + halfSize;

            leftPart.anchoredPosition = Vector2.zero;
            leftPart.sizeDelta = new Vector2(leftCorner.x, rootSize.y);

            rightPart.anchoredPosition = new Vector2(rightCorner.x, 0);
            rightPart.sizeDelta = new Vector2(rootSize.x - rightCorner.x, rootSize.y);

            bottomPart.anchoredPosition = new Vector2(leftCorner.x, 0);
            bottomPart.sizeDelta = new Vector2(rightCorner.x - leftCorner.x, leftCorner.y);

            topPart.anchoredPosition = new Vector2(leftCorner.x, rightCorner.y);
            topPart.sizeDelta = new Vector2(rightCorner.x - leftCorner.x, rootSize.y - rightCorner.y);

            centerPart.anchoredPosition = leftCorner;
            centerPart.sizeDelta = rightCorner - leftCorner;
        }
    
        private class TutorialShadowTargeter
        {
            private readonly RectTransform root;
            private readonly Camera mainCamera;

            /// <summary>
            /// The getters are evaluated on every read, so the rectangle follows a target that
            /// moves.
            /// </summary>
            private Func<Vector2> rectSizeGetter;
            private Func<Vector2> rectScreenCenterGetter;

            private Vector2 centerBuffer;
            private Vector2 sizeBuffer;
            private bool isBufferSet;

            private TutorialShadowTargeter()
            {
            }

            public TutorialShadowTargeter(RectTransform root, Camera mainCamera)
            {
                this.root = root;
                this.mainCamera = mainCamera;
            }

            public Vector2 rectSize
            {
                get { return rectSizeGetter(); }    
            }

            public Vector2 rectScreenCenter
            {
                get { return rectScreenCenterGetter(); }    
            }

            public void SetTarget(IWorldPositionProvider provider, Vector2 targetSize, Vector2 targetOffset)
            {
                // Viewport coordinates (0 to 1) are scaled by the root size and then offset. A
                // missing root collapses the position to the offset alone.
                rectScreenCenterGetter = () =>
                {
                    Vector3 targetWorldPosition = provider.GetWorldPosition();
                    Vector2 rootRectSize = root != null ? root.rect.size : Vector2.zero;
                    Vector2 objectScreenPos = mainCamera.WorldToViewportPoint(targetWorldPosition);

                    objectScreenPos.x *= rootRectSize.x;
                    objectScreenPos.y *= rootRectSize.y;
                    
                    return objectScreenPos + targetOffset;
                };
                
                rectSizeGetter = () => targetSize;
            }

            public void SetTarget()
            {
                rectScreenCenterGetter = () =>
                {
                    Vector3 targetWorldPosition = new Vector3(0f, 0f ,0f);
                    Vector2 rootRectSize = new Vector2(0f, 0f);
                    Vector2 objectScreenPos = mainCamera.WorldToViewportPoint(targetWorldPosition);

                    objectScreenPos.x *= rootRectSize.x;
                    objectScreenPos.y *= rootRectSize.y;
                    
                    return objectScreenPos;
                };
                
                rectSizeGetter = () => new Vector2(0f,0f);
            }

            public void SetTarget(RectTransform rectTransform)
            {
                // The rect center is converted into root-local space and shifted by half the root
                // size. This matches a bottom-left origin when the root pivot is centered. The
                // size is halved to fit the half-extent convention.
                rectScreenCenterGetter = () =>
                {
                    Vector3 worldPosition = rectTransform.TransformPoint(rectTransform.rect.center);
                    Vector2 result = root != null
                        ? (Vector2) root.InverseTransformPoint(worldPosition) + root.rect.size/2f
                        : Vector2.zero;

                    return result;
                };

                rectSizeGetter = () => rectTransform.rect.size/2;
            }

            /// <summary>
            /// The first check always reports a change, even for a zero center with zero size.
            /// </summary>
            public bool WasUpdated()
            {
                // Both getters run on each call and their results are compared with the values
                // buffered from the previous change.
                Vector2 rectCenter = rectScreenCenter;
                Vector2 size = rectSize;

                if (!isBufferSet || centerBuffer != rectCenter || sizeBuffer != size)
                {
                    centerBuffer = rectCenter;
                    sizeBuffer = size;
                    isBufferSet = true;

                    return true;
                }
                
                return false;
            }
        }
    }
}
