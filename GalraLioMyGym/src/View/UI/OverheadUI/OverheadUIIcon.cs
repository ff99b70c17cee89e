/*
 * A view that keeps a UI icon over a world point. It parents itself to OverheadUIManager, and a
 * manager drives it through IIconManage. Each UpdatePositionAndScale call projects the world
 * position to the screen, may clamp it to the screen and point a direction arrow, and scales the
 * icon for global view or camera distance. Enabling a visible icon starts an auto-hide timer, and
 * the icon also serves as a comparer ordering icons by sorting layer, front flag and depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.Utils;
using UnityEngine;
using Extensions = GalraLio.Utils.Extensions;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
    //----------------------------------------
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Overhead UI Icon")]
    [DisallowMultipleComponent]
    public class OverheadUIIcon : strange.extensions.mediation.impl.View, IIconManage, IComparer<IIconManage>
    {
        //----------------------------------------
        public Action onAutoHide;

        /// <summary>
        /// Holds a sorting layer ID; OnEnable converts it to the layer's order value for sorting.
        /// </summary>
        [UnityToolbag.SortingLayer]
        [Header("Sorting")]
        public int sortingLayer;

        //----------------------------------------
        [Tooltip("WorldPositionProvider object, optional. If missing - 'owner' object will be used.")]
        [Header("Positioning")]
        public IWorldPositionProvider worldPositionProvider;

        /// <summary>
        /// While GlobalViewData reports global view, the icon is scaled to zero.
        /// </summary>
        public bool scaleDownInGlobalView = true;
        /// <summary>
        /// Multiplier for the full and distance-reduced scale.
        /// </summary>
        public float scaleRatio = 1f;

        /// <summary>
        /// Added to the projected screen point before any conversion or clamping.
        /// </summary>
        public Vector3 screenPositionShift;

        /// <summary>
        /// Seconds after enabling before the icon deactivates itself; zero or less disables
        /// auto-hide.
        /// </summary>
        [Header("Visibility and auto-hide settings")]
        public float autoHideDelay;

        /// <summary>
        /// Turns on the distance fade that uses the zoomSettings thresholds.
        /// </summary>
        public bool scaleDownInDistance;

        /// <summary>
        /// Front icons sort after non-front icons in the same layer.
        /// </summary>
        public bool FrontIcon { get; set; } = false;

        //----------------------------------------
        public MonoBehaviour Owner
        {
            get { return _owner; }

            set
            {
                _owner                 = value;
            }
        }


        //----------------------------------------
        private MonoBehaviour _owner;
        /// <summary>
        /// Running auto-hide coroutine, stopped in both OnEnable and OnDisable.
        /// </summary>
        private IEnumerator _autoHideJob;
        /// <summary>
        /// Last projected world position. It is reset to float.MinValue so the next update always
        /// repositions.
        /// </summary>
        private Vector3 _cachedWorldPosition;

        [Inject]
        public GlobalViewData GlobalViewData { get; set; }

        //----------------------------------------
        public bool   KeepToScreen;
        /// <summary>
        /// Needs DirectionArrow set, because UpdatePosition uses it without a null check.
        /// </summary>
        public bool   AllowDirectionArrow { get; set; }
        public Transform DirectionArrow { get; set; }
        
        //----------------------------------------
        public Vector3 WorldPosition
        {
            get
            {
                // Falls back to the owner, then to the icon's own transform.
                // UpdatePositionAndScale instead deactivates the icon when neither provider nor
                // owner exists.
                if(worldPositionProvider != null)
                {
                    return worldPositionProvider.GetWorldPosition();
                }

                return _owner != null ? _owner.transform.position : transform.position;
            }
        }

        bool IIconManage.IsVisible { get { return IsVisible(); } }
        int IIconManage.SortingLayer { get { return sortingLayer; } }
        Transform IIconManage.Transform { get { return transform; } }

        /// <summary>
        /// Layer order value used by Compare, refreshed in OnEnable.
        /// </summary>
        private int     _sortingLayerIndex;
        /// <summary>
        /// Added to the margins measured in UpdateBounds.
        /// </summary>
        public  Rect AdditionalOffset;
        /// <summary>
        /// Not a usual rect. x and y are the distances from the pivot to the lower-left corner, and
        /// width and height are the distances to the upper-right corner. The default value means
        /// the margins are not measured yet.
        /// </summary>
        private Rect _bounds;

        //----------------------------------------
        protected override void Awake()
        {
            base.Awake();

            _cachedWorldPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            SetParentToManager();
        }

        protected override void Start()
        {
            base.Start();

            // Retries the parenting when the manager was missing during Awake.
            if (transform.parent == null)
            {
                SetParentToManager();
            }
        }

        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
        protected override void OnEnable()
        {
            base.OnEnable();

            _sortingLayerIndex = SortingLayer.GetLayerValueFromID(sortingLayer);

            if(_autoHideJob != null)
            {
                StopCoroutine(_autoHideJob);
                _autoHideJob = null;
            }

            if(IsVisible() && autoHideDelay > 0)
            {
                // Starts from the current UTC time, so the delay counts real time and ignores
                // Time.timeScale.
                _autoHideJob = AutoHideJob(DateTime.UtcNow);
                StartCoroutine(_autoHideJob);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Clearing the margins forces UpdatePosition to measure them again next time.
            _bounds = default;
            _cachedWorldPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            if(_autoHideJob != null)
            {
                StopCoroutine(_autoHideJob);
                _autoHideJob = null;
            }
        }

        //----------------------------------------
        bool IIconManage.UpdatePositionAndScale(Camera mainCamera, Camera canvasWorldCamera, bool forceUpdate, bool allowScale, ZoomSettings zoomSettings, Rect worldCameraRect)
        {
            var worldPosition = Vector3.zero;

            if (worldPositionProvider != null)
            {
                worldPosition = worldPositionProvider.GetWorldPosition();
            }
            else if(_owner != null)
            {
                worldPosition = _owner.transform.position;
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("Both 'worldPositionProvider' and 'owner' objects are missing for icon '{0}', deactivating itself.", this.name);
                gameObject.SetActive(false);
                return false;
            }

            // Skips reprojection when the world point has not moved, unless forced.
            if (forceUpdate || worldPosition != _cachedWorldPosition)
            {
                _cachedWorldPosition = worldPosition;

                var screenPosition = mainCamera.WorldToScreenPoint(worldPosition);

                if (screenPositionShift != Vector3.zero)
                {
                    screenPosition += screenPositionShift;
                }

                if (canvasWorldCamera != null)
                {
                    // Converts to the canvas camera's world space; worldCameraRect is then
                    // expected in those units.
                    var zPosition = canvasWorldCamera.ScreenToWorldPoint(screenPosition);
                    UpdatePosition(zPosition, worldCameraRect);
                }
                else
                {
                    UpdatePosition(screenPosition, worldCameraRect);
                }
            }

            if (allowScale && scaleDownInGlobalView && GlobalViewData?.IsGlobalViewEnabled == true)
            {
                // A zero scale hides the icon without deactivating it.
                UpdateScale(Vector3.zero);
            }
            else if (allowScale && scaleDownInDistance)
            {
                var distance = (worldPosition - mainCamera.transform.position).magnitude;

                if (distance > zoomSettings.threshold)
                {
                    if (distance > zoomSettings.threshold + zoomSettings.thresholdGap)
                    {
                        return false;
                    }

                    // Scale falls linearly across the gap. With threshold 10, gap 5, ratio 1 and
                    // distance 12, scale = (15-12)/5 = 0.6. With minScale 0.5 that value is
                    // applied, while distance 14 gives 0.2 and returns false.
                    float scale = (zoomSettings.threshold + zoomSettings.thresholdGap - distance) / zoomSettings.thresholdGap * scaleRatio;

                    if (scale > zoomSettings.minScale)
                    {
                        UpdateScale(new Vector3(scale, scale, scale));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    UpdateScale(Vector3.one * scaleRatio);
                }
            }
            else
            {
                // Restores full size after global view had scaled the icon to zero.
                if (transform.localScale == Vector3.zero)
                {
                    UpdateScale(Vector3.one);
                }
            }

            return true;
        }

        /// <summary>
        /// GetWorldCorners fills the corners bottom-left, top-left, top-right, bottom-right. Only
        /// corners 0 and 2 are measured against the pivot's position.
        /// </summary>
        private void UpdateBounds()
        {
            var corners = new Vector3[4];
            transform.rectTransform().GetWorldCorners(corners);


            var position = transform.position;

            _bounds.x = position.x - corners[0].x + AdditionalOffset.x;
            _bounds.y = position.y - corners[0].y + AdditionalOffset.y;
            _bounds.width  = corners[2].x - position.x + AdditionalOffset.width;
            _bounds.height = corners[2].y - position.y + AdditionalOffset.height;
        }

        //----------------------------------------
        private bool IsVisible()
        {
            try
            {
                // If reading any of these throws, the error is logged and the icon deactivates
                // itself.
                return enabled && gameObject.activeInHierarchy
                       && (_owner == null || _owner.enabled && _owner.gameObject.activeInHierarchy)
                       && (worldPositionProvider == null || worldPositionProvider.enabled);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Got exception! Path: '{0}', Owner Path: '{1}', Exception:\n{2}",
                                     gameObject.GetScenePath(),
                                     _owner != null && _owner.gameObject != null ? _owner.gameObject.GetScenePath() : "<none>",
                                     e);
                gameObject.SetActive(false);
                return false;
            }
        }

        //----------------------------------------
        IEnumerator AutoHideJob(DateTime startupTime)
        {
            var endTime = startupTime + TimeSpan.FromSeconds(autoHideDelay);

            yield return new WaitUntil(() => DateTime.UtcNow >= endTime);

            gameObject.SetActive(false);

            // Clears the callback before invoking it, so it fires once and the handler can
            // register again.
            var tmpOnAutoHide = onAutoHide;
            onAutoHide        = null;

            _autoHideJob      = null;

            tmpOnAutoHide?.Invoke();
        }

        //----------------------------------------
        private void SetParentToManager()
        {
            var manager = OverheadUIManager.instance;

            if(manager != null)
            {
                transform.SetParent(manager.gameObject.transform, false);
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("Overhead UI manager is not present ('{0}' ({1})).", name, GetType().Name);
            }
        }

        //----------------------------------------
        private void UpdatePosition(Vector3 position, Rect screenRect = default)
        {
            Rect boundRect = default;
            
            // Pre-clamp position, kept for the arrow direction.
            var cachedPos = new Vector3(position.x, position.y, position.x);
            bool outView = false;
            if (KeepToScreen)
            {
                if(_bounds.Equals(default))
                    UpdateBounds();
                
                // width and height act as the maximum coordinates, not sizes. With screenRect x 0
                // and width 1000, margin x 40 and width 60, x is clamped to the range 40 to 940.
                boundRect.x      = screenRect.x + _bounds.x;
                boundRect.y      = screenRect.y + _bounds.y;
                boundRect.width  = screenRect.width - _bounds.width;
                boundRect.height = screenRect.height - _bounds.height;

                if (position.x < boundRect.x)
                {
                    outView = true;
                    position.x = boundRect.x;
                }
                else if (position.x > boundRect.width)
                {
                    outView = true;

                    position.x = boundRect.width;
                }

                if (position.y < boundRect.y)
                {
                    outView    = true;
                    position.y = boundRect.y;
                }
                else if (position.y > boundRect.height)
                {
                    outView    = true;
                    position.y = boundRect.height;
                }
            }
            
            if (AllowDirectionArrow)
            {
                DirectionArrow.gameObject.SetActive(outView);

                if (outView)
                {
                    // Arrow angle is measured from the clamped point towards the true point.
                    // Subtracting 90 makes the straight-up direction a zero rotation.
                    var d = (cachedPos - position).normalized;
                    var a = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;

                    DirectionArrow.rotation = Quaternion.Euler(0f, 0f, a - 90f);
                }
            }

            if (transform.position == position)
                return;

            transform.position = position;
        }

        private void UpdateScale(Vector3 localScale)
        {
            if(transform.localScale == localScale)
                return;

            transform.localScale = localScale;

            // The margins depend on scale, so they are measured again.
            if (KeepToScreen)
                UpdateBounds();
        }

        /// <summary>
        /// Both arguments are cast to OverheadUIIcon, so they must be of that type. Different
        /// layers sort by layer order, lowest first. In the same layer, a front icon sorts after a
        /// non-front one. Otherwise the larger z comes first: first z 5 and second z 2 gives -1.
        /// </summary>
        int IComparer<IIconManage>.Compare(IIconManage icon1, IIconManage icon2)
        {
            var first = (OverheadUIIcon) icon1;
            var second = (OverheadUIIcon) icon2;

            if (first._sortingLayerIndex == second._sortingLayerIndex)
            {
                // Whose is closer to camera.
                // The smaller z value in front of.
                var comparison = (first.FrontIcon == second.FrontIcon)
                                      ? (second.transform.position.z - first.transform.position.z)
                                      : (first.FrontIcon
                                             ? 1.0f
                                             : -1.0f);

                return Math.Sign(comparison);
            }

            return Math.Sign(first._sortingLayerIndex - second._sortingLayerIndex);
        }
    }
}
