/*
 * Scroll list that shows many draggable options through a small fixed pool of wrapper objects.
 * Awake clones the first child wrapper until the pool holds wrappersCount. The single SetOptions
 * call stores the items, and Init sizes the content, lays out the first wrappers and picks the
 * offset strategy. Each LateUpdate fades wrappers by their distance from this object, moves
 * wrappers that scrolled out of range to the opposite end with RealNumber shifted by the pool
 * size, and toggles the ellipsis images. Each wrapper bends its draggable along the strategy's
 * curve and turns scrolling off while that draggable is dragged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.Shared.Views.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.Shared.Views.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class PooledScrollRect : MonoBehaviour {
        [EditorAssigned] [SerializeField] private ScrollRect scrollRect;
        [SerializeField] [EditorAssigned] private RectTransform content;
        [SerializeField] [EditorAssigned] private BaseDirection direction;
        [SerializeField] [EditorAssigned] private Offset offsetType;
        [EditorAssigned] [SerializeField] private int sideOffset;
        [SerializeField] [EditorAssigned] private Material disabledMaterial;
        [SerializeField] [EditorAssigned] private int wrappersCount;

        private List<DraggableItemWrapper> draggableItemWrappers = new List<DraggableItemWrapper>();
        private int realCount = 5;
        public List<TypedDraggableOptions> AllItems;
        public float DraggableHeight = 120;
        public float Spacing = 40;
        /// <summary>
        /// Alpha is 1 within MaxAlphaValueY of this object and falls linearly to 0 at
        /// MinAlphaValueY, so the fade relies on Min being greater than Max.
        /// </summary>
        public int MinAlphaValueY = 300;
        public int MaxAlphaValueY = 280;
        private Vector2 contentDefaultPosition;
        public OffsetStrategy offsetStrategy;
        public float Radius;
        public Material DisabledMaterial => disabledMaterial;
        public int DraggablesMaxAngle = 20;
        public int DraggablesMinAngle = -60;
        public Image UpEllipsis;
        public Image DownEllipsis;
        private float height;
        private RectTransform contentRectTransform;
        private Vector2 BaseDirectionVector => direction == BaseDirection.Vertical ? Vector2.up : Vector2.left;

        public event Action ScrollChanged;
        public bool EnableScroll
        {
            get
            {
                return scrollRect.enabled;
            }
            set
            {
                // Turning scroll back on only takes effect with more than three items, so shorter
                // lists never scroll.
                if (value)
                {
                    scrollRect.enabled = realCount > 3;
                }
                else
                {
                    scrollRect.enabled = false;
                }
            }
        }

        private void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
            scrollRect.onValueChanged.AddListener(ScrollIsMoving);
            // Expects a Viewport/Content child chain and at least one DraggableItemWrapper below
            // this object; that first wrapper counts toward the pool size.
            content = transform.Find("Viewport").Find("Content").GetComponent<RectTransform>();
            contentDefaultPosition = content.anchoredPosition;
            var first = GetComponentInChildren<DraggableItemWrapper>();
            draggableItemWrappers.Add(first);
            for (int i = 0; i < wrappersCount-1; i++)
            {
                draggableItemWrappers.Add(Instantiate(first, first.transform.parent));
            }
        }

        private void ScrollIsMoving(Vector2 normalizedPosition)
        {
            ScrollChanged?.Invoke();
        }
        
        private void SetStrategy()
        {
            if (offsetType == Offset.None)
            {
                offsetStrategy = new NoOffsetStrategy();
            }
            else
                offsetStrategy = new CircularOffsetStrategy{RadiusPx = Radius};
        }

        private void Init(float indexToLookAt = 1.5f)
        {
            SetStrategy();
            this.realCount = AllItems.Count;
            // Example: 10 items with DraggableHeight 120, Spacing 40 and sideOffset 0 give 10·160
            // + 80 = 1680 units of content.
            height = realCount * (DraggableHeight + Spacing) + Spacing * 2 + sideOffset*2;
            contentRectTransform = content.GetComponent<RectTransform>();
            contentRectTransform.SetSizeWithCurrentAnchors(direction==BaseDirection.Vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, height);
            contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, 0);
            int i = 0;
            foreach (var draggableItemWrapper in draggableItemWrappers)
            {
                // Wrappers beyond the item count are deactivated; i only advances for active ones,
                // and once the count is reached every later wrapper is skipped as well.
                draggableItemWrapper.gameObject.SetActive(i < realCount);

                if (!(i < realCount)) continue;
                draggableItemWrapper.RealNumber = i;
                draggableItemWrapper.OffsetStrategy = offsetStrategy;
                // Slot i sits at −(H+3S)/2 − i(H+S) − sideOffset along the base direction; with
                // the defaults slot 0 is at −120 and slot 1 at −280, one 160-unit pitch apart.
                draggableItemWrapper.GetComponent<RectTransform>().anchoredPosition = BaseDirectionVector * (-(DraggableHeight + Spacing * 3) / 2f - i * (DraggableHeight + Spacing) - sideOffset);
                draggableItemWrapper.SetOptions(AllItems[i]);
                var draggable = draggableItemWrapper.GetComponentInChildren<UiDraggable>();
                draggable.ShouldStartDragPredicate = ShouldStartDragPredicate;
                
                i++;
            }
            scrollRect.enabled = realCount > 3;
            // Lists of three or fewer items stay unscrolled and show no ellipses.
            if(EnableScroll)
                LookAtOption(indexToLookAt);
            if (!EnableScroll)
            {
                UpEllipsis.enabled = false;
                DownEllipsis.enabled = false;
            }
        }

        public void LookAtOption(float index)
        {
            // Shifts the content along the axis by the distance between the middle index and the
            // requested one, and keeps the content's component across the axis. Example: 10 items,
            // index 1.5 and a 160 pitch give a middle of 4.5, an offset of 3 and a shift of 480
            // against the base direction.
            var distanceInPx = (DraggableHeight + Spacing);
            var halves = (realCount -1)/2f; // the centre
            var offset = halves - index;
            var perpendicular = new Vector2(BaseDirectionVector.y,-BaseDirectionVector.x);
            var initialProjection = (Vector2)Vector3.Project(contentRectTransform.anchoredPosition,perpendicular);
            contentRectTransform.anchoredPosition = -BaseDirectionVector * offset * distanceInPx + initialProjection;
        }
        
        private bool ShouldStartDragPredicate(UiDraggable draggable, Vector3 totalDeltaLocal)
        {
            if (!EnableScroll)
            {
                return true;
            }
            // With scrolling on, a drag starts only when the gesture runs roughly across the
            // scroll axis; the angle to that cross axis is signed by the delta's y. Example on a
            // vertical list with the defaults: a delta of (10,−10) gives −45, which falls inside
            // [−60,20], so the item drags; a delta of (0,10) gives 90, so the drag is refused.
            var bestV = direction == BaseDirection.Vertical ? Vector3.right : Vector3.up;
            var angle = Vector3.Angle(totalDeltaLocal.normalized, bestV) * Mathf.Sign(totalDeltaLocal.y);
            if (angle > DraggablesMaxAngle || angle < DraggablesMinAngle)
                return false;
            return true;
        }
        
        
        [UsedImplicitly]
        public void LateUpdate()
        {
            if (realCount == 0)
                return;
            foreach (var child in draggableItemWrappers)
            {
                // Example with Max 280 and Min 300: a distance of 0 gives alpha 1, 290 gives 0.5,
                // and 300 or more gives 0.
                float distByMe = GetPositionRelativeToMe(child.transform);
                float newColor = Mathf.Min(Mathf.Abs(distByMe), MinAlphaValueY);
                newColor -= MaxAlphaValueY;
                newColor /= (MinAlphaValueY - MaxAlphaValueY);
                newColor = Mathf.Clamp01(newColor);
                newColor = 1 - newColor;
                child.GetComponent<CanvasGroup>().alpha = newColor;
            }
            if (realCount > draggableItemWrappers.Count)
            {
                // The keep range is at least twice MinAlphaValueY; five wrappers at a 160 pitch
                // with Spacing 40 give 840, so a wrapper moves once it is more than 420 from this
                // object.
                var range = Mathf.Max(draggableItemWrappers.Count * (DraggableHeight + Spacing) + Spacing , MinAlphaValueY*2);
                while (true)
                {
                    // Content's children are taken to be exactly the wrappers in display order.
                    // The leading one moves to the far end, its index grows by the pool size and
                    // it is rebound, and the loop repeats so a fast scroll can move several
                    // wrappers in one frame. It stops before passing the last item.
                    var child = content.GetChild(0);
                    float distByMe = GetPositionRelativeToMe(child);
                    if (distByMe <= range/2)
                        break;
                    var wrapper = child.GetComponent<DraggableItemWrapper>();
                    if (wrapper.RealNumber + draggableItemWrappers.Count >= realCount) break;
                    wrapper.RealNumber += draggableItemWrappers.Count;
                    wrapper.GetComponent<RectTransform>().anchoredPosition +=
                        -BaseDirectionVector * draggableItemWrappers.Count * (DraggableHeight + Spacing);
                    wrapper.SetOptions(AllItems[wrapper.RealNumber]);
                    child.SetAsLastSibling();
                }
                while (true)
                {
                    // Mirror of the loop above for the trailing end; it stops before an index
                    // would drop below zero.
                    var child = content.GetChild(content.childCount - 1);
                    float distByMe = GetPositionRelativeToMe(child);
                    if (distByMe >= -range/2)
                        break;
                    var wrapper = child.GetComponent<DraggableItemWrapper>();
                    if((wrapper.RealNumber - draggableItemWrappers.Count) < 0)
                        break;
                    wrapper.RealNumber -= draggableItemWrappers.Count;
                    wrapper.GetComponent<RectTransform>().anchoredPosition +=
                        BaseDirectionVector * draggableItemWrappers.Count  * (DraggableHeight + Spacing);
                    wrapper.SetOptions(AllItems[wrapper.RealNumber]);
                    child.SetAsFirstSibling();
                }
            }
            var firstItem = content.GetChild(0).GetComponent<DraggableItemWrapper>();
            // The up ellipsis shows while earlier items are not loaded or while the first wrapper
            // lies beyond the fade limit.
            if (firstItem.RealNumber > 0 || GetPositionRelativeToMe(firstItem.transform) > MinAlphaValueY)
                UpEllipsis.enabled = true;
            else
                UpEllipsis.enabled = false;
            // Capped by the item count because wrappers beyond it remain inactive children of
            // Content.
            var lastIndex = Mathf.Min(content.childCount - 1, realCount - 1);
            var lastItem = content.GetChild(lastIndex).GetComponent<DraggableItemWrapper>();
            if (lastItem.RealNumber < realCount - 1 || GetPositionRelativeToMe(lastItem.transform) < -MinAlphaValueY)
                DownEllipsis.enabled = true;
            else
                DownEllipsis.enabled = false;
        }

        private float GetPositionRelativeToMe(Transform tr)
        {
            // Signed distance of the child's origin from this object, measured along the scroll
            // axis in this object's local space; a positive value lies in the base direction.
            var pos = transform.InverseTransformPoint(tr.TransformPoint(Vector3.zero));
            var distByMe = Vector3.Project(pos,BaseDirectionVector);
            return distByMe.magnitude * Mathf.Sign(Vector2.Dot(distByMe, BaseDirectionVector));
        }

        public void SetOptions(IEnumerable<TypedDraggableOptions> options)
        {
            // Items can be set only once; later calls log an error and keep the first list.
            if (AllItems != null)
            {
                Debug.LogError("Pooled Scroll rect don't support reinint init in runtime - please, create another one");
            }
            else
            {
                AllItems = options.ToList();
                Init();
            }
        }

        [UsedImplicitly]
        private void OnDrawGizmos()
        {
            // Rebuilds the strategy so the gizmo follows edits to offsetType and Radius, then
            // draws the curve in 5-unit steps over ±MinAlphaValueY.
            SetStrategy();
            Gizmos.color = Color.red;
            for (int i = -MinAlphaValueY; i < MinAlphaValueY; i+= 5)
            {
                var from = transform.TransformVector(BaseDirectionVector * i);
                var to = transform.TransformVector(BaseDirectionVector * (i + 5));
                var offsetFrom = transform.position + from + transform.TransformVector(offsetStrategy.GetOffsetAt(i));
                var offsetTo = transform.position + to + transform.TransformVector(offsetStrategy.GetOffsetAt(i + 5));
                Gizmos.DrawLine(offsetFrom, offsetTo);
            }
        }

        public void RefreshVisible()
        {
            // Rebinds every wrapper to its current item so that changed option data reaches the
            // draggables.
            foreach (var draggableItemWrapper in draggableItemWrappers)
            {
                draggableItemWrapper.SetOptions(AllItems[draggableItemWrapper.RealNumber]);
            }
        }
    }

    /// <summary>
    /// Pool slot holding one draggable; RealNumber is the AllItems index it currently shows, and
    /// PooledScrollRect sets and shifts it.
    /// </summary>
    public class DraggableItemWrapper : MonoBehaviour {
        public OffsetStrategy OffsetStrategy { get; set; }
        public float Radius { get; set; }
        public int RealNumber;
        public RectTransform Content;
        private Transform wrappedObject;
        private TypedDraggable draggable;
        private TypedDraggableOptions options;
        private PooledScrollRect pooledScrollRect;


        [UsedImplicitly]
        public void Awake()
        {
            pooledScrollRect = GetComponentInParent<PooledScrollRect>();
        }

        public void Start()
        {
            draggable = GetComponentInChildren<TypedDraggable>();
            wrappedObject = draggable.transform;
            // Scrolling pauses for the length of a drag; re-enabling goes through EnableScroll, so
            // short lists stay unscrolled.
            draggable.DragStarted += TurnOffScroll;
            draggable.DragOver += TurnOnScroll;
        }

        private void TurnOnScroll(IUiDragGoal uiDragGoal)
        {
            pooledScrollRect.EnableScroll = true;
        }

        private void TurnOffScroll()
        {
            pooledScrollRect.EnableScroll = false;
        }

        public void LateUpdate() {
            // Skipped while dragging so the curve does not pull the draggable away from the
            // pointer. The curve input is the content's y plus this wrapper's local y.
            if (!draggable || draggable.IsDragging)
                return;
            float yPos = Content.anchoredPosition.y + transform.localPosition.y;
            wrappedObject.localPosition = OffsetStrategy.GetOffsetAt(yPos);
        }

        public void SetOptions(TypedDraggableOptions options)
        {
            // The option that previously used this reused slot drops its reference to the
            // draggable, which now belongs to the new option.
            if (this.options !=null)
            {
                this.options.Draggable = null;
            }
            this.options = options;
            draggable = GetComponentInChildren<TypedDraggable>();
            draggable.AnimateSelf = options.AnimateSelf;
            // Must be set before Init, because InteriorDraggable.Init applies it to disabled
            // items.
            draggable.DisabledMaterial = pooledScrollRect.DisabledMaterial;
            draggable.Init(options);
            draggable.CanBeDragged = options.Enabled && options.CanBeDraggged;
            this.options.Draggable = draggable;
        }
    }

    class NoOffsetStrategy : OffsetStrategy
    {
        public override Vector3 GetOffsetAt(float myY)
        {
            return Vector3.zero;
        }
    }

    public class CircularOffsetStrategy : OffsetStrategy
    {
        public float RadiusPx { get; set; }

        /// <summary>
        /// Places the item on a circle of radius R = RadiusPx: the angle a = y/R is clamped to ±π/2
        /// and the result is (R − R·cos a, −y + R·sin a). Example with R 400 and y 200: a is 0.5
        /// rad, giving about (49, −8). A y of 0 gives no offset, and beyond about ±628 the x offset
        /// stays at R.
        /// </summary>
        public override Vector3 GetOffsetAt(float myY)
        {
            var posByS = new Vector2(RadiusPx, -myY);
            var angle = myY / RadiusPx;
            angle = Mathf.Clamp(angle, -Mathf.PI / 2, Mathf.PI / 2);
            float x = -Mathf.Cos(angle) * RadiusPx;
            float y = Mathf.Sin(angle) * RadiusPx;
            var offsetVector = new Vector2(x, y);
            return posByS + offsetVector;
        }
    }
}
