/*
 * Keeps an overlay marker on top of a world point. On each call to UpdatePositionAndScale it
 * projects that point through the main camera, optionally back through the canvas camera, and then
 * moves and scales itself. The point comes from worldPositionProvider if one is set, otherwise
 * from the owner's transform. The icon reparents itself under OverheadUIManager in Awake, and
 * again in Start if it is still parentless. It can hide itself after autoHideDelay through a
 * coroutine started in OnEnable. Icons are ordered by sorting layer, then the front flag, then
 * depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.View.CameraHelpers;
using System;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
    /// <summary>
    /// Intermediate representation of any object that will be shown in overhead UI manager.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Overhead UI Icon")]
    public class OverheadUIIcon : View, IIconManage, IComparer<IIconManage>
    {
        /// <summary>
        /// Fires once after an auto-hide and is then cleared, so it must be assigned again before
        /// each showing that should report.
        /// </summary>
        public Action onAutoHide;

        #region My Public Properties

        [Header("Sorting")]
        [UnityToolbag.SortingLayer] public int sortingLayer;

        [Header("Positioning")]
        [Tooltip("WorldPositionProvider object, optional. If missing - 'owner' object will be used.")]
        public IWorldPositionProvider worldPositionProvider;
        public Vector3 screenPositionShift = Vector3.zero;

        [Header("Visibility and auto-hide settings")]
        public float autoHideDelay = 0f;
        public bool scaleDownInDistance;
        public bool scaleDownInGlobalView = true;
        /// <summary>
        /// Multiplies the distance-based scale. Within the threshold it is the whole scale.
        /// </summary>
        public float scaleRatio = 1;

        public bool FrontIcon { get; set; }

        public MonoBehaviour Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        /// <summary>
        /// Falls back to the icon's own transform, whereas UpdatePositionAndScale deactivates the
        /// icon when both sources are missing.
        /// </summary>
        public Vector3 WorldPosition
        {
            get
            {
                if (worldPositionProvider != null)
                    return worldPositionProvider.GetWorldPosition();
                if (owner != null)
                    return owner.transform.position;
                return transform.position;
            }
        }

        #endregion

        #region Private and Protected Fields

        private MonoBehaviour owner;

        private IEnumerator autoHideJob;

        private Vector3 cachedWorldPosition; // cached to reduce updating transform position

        /// <summary>
        /// Refreshed from sortingLayer on every enable, so Compare uses the value from the last
        /// enable.
        /// </summary>
        private int sortingLayerIndex;

        #endregion

        #region IIconManage implementation

        bool IIconManage.IsVisible { get { return IsVisible(); } }
        int IIconManage.SortingLayer { get { return sortingLayer; } }
        Transform IIconManage.Transform { get { return transform; } }

        #endregion

        #region IComparer implementation

        /// <summary>
        /// Both arguments are cast to OverheadUIIcon, so any other implementation throws
        /// InvalidCastException. A lower layer value sorts first. On the same layer, a front icon
        /// sorts after a non-front one. Otherwise a higher z sorts first. For example, on the same
        /// layer with neither icon in front, z 5 against z 2 gives Sign(2 - 5) = -1, so the z 5
        /// icon comes first.
        /// </summary>
        int IComparer<IIconManage>.Compare(IIconManage icon1, IIconManage icon2)
        {
            var iconData1 = (OverheadUIIcon)icon1;
            var iconData2 = (OverheadUIIcon)icon2;
            return iconData1.sortingLayerIndex == iconData2.sortingLayerIndex
                ? (iconData1.FrontIcon == iconData2.FrontIcon ? Math.Sign(iconData2.transform.position.z - iconData1.transform.position.z)
                : (iconData1.FrontIcon ? 1 : -1))
                : Math.Sign(iconData1.sortingLayerIndex - iconData2.sortingLayerIndex);
        }

        #endregion

        #region Injections

        [Inject]
        public GlobalViewData GlobalViewData { get; set; }

        #endregion

        #region View Lifecycle

        protected override void Awake()
        {
            base.Awake();
            // No real position equals this sentinel, so the first update after Awake or a
            // re-enable always projects.
            cachedWorldPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            SetParentToManager();
        }

        protected override void Start()
        {
            base.Start();

            // The manager may not have existed at Awake, so the parenting is retried here.
            if (transform.parent == null)
            {
                SetParentToManager();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Converts the layer ID into the ordering value that Compare uses.
            sortingLayerIndex = SortingLayer.GetLayerValueFromID(sortingLayer);

            // Any previous job is stopped so that the delay restarts from this enable.
            if (autoHideJob != null)
            {
                StopCoroutine(autoHideJob);
                autoHideJob = null;
            }

            // Auto-hide starts only if the icon is visible at enable time. An icon whose owner is
            // inactive at that moment never auto-hides during this enable.
            if (IsVisible() && autoHideDelay > 0)
            {
                autoHideJob = AutoHideJob(DateTime.UtcNow);
                StartCoroutine(autoHideJob);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Resetting to the sentinel forces a fresh projection on the next enable, even if the
            // position has not changed.
            cachedWorldPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            if (autoHideJob != null)
            {
                StopCoroutine(autoHideJob);
                autoHideJob = null;
            }
        }

        #endregion

        #region Public Functionality

        bool IIconManage.UpdatePositionAndScale(Camera mainCamera, Camera canvasWorldCamera, bool forceUpdate, bool allowScale, ZoomSettings zoomSettings)
        {
            Vector3 iconWorldPosition = Vector3.zero;

            if (worldPositionProvider != null)
                iconWorldPosition = worldPositionProvider.GetWorldPosition();
            else if (owner != null)
                iconWorldPosition = owner.transform.position;
            else
            {
                Debug.LogWarningFormat("Both 'worldPositionProvider' and 'owner' objects are missing for icon '{0}', deactivating itself.", name);
                gameObject.SetActive(false);
                return false;
            }

            // Projection is skipped when the point is unchanged, but scale is still evaluated on
            // every call.
            if (forceUpdate || iconWorldPosition != cachedWorldPosition)
            {
                cachedWorldPosition = iconWorldPosition;

                var worldToScreenPoint = mainCamera.WorldToScreenPoint(iconWorldPosition);
                if (screenPositionShift != Vector3.zero)
                    worldToScreenPoint += screenPositionShift;
                
                // Without a canvas camera, the shifted screen point itself becomes the position.
                if (canvasWorldCamera != null)
                {
                    var screenToWorldPoint = canvasWorldCamera.ScreenToWorldPoint(worldToScreenPoint);
                    UpdatePosition(screenToWorldPoint);
                }
                else
                {
                    UpdatePosition(worldToScreenPoint);
                }
            }

            // In global view the icon collapses to zero scale and still reports true.
            if (allowScale && scaleDownInGlobalView && GlobalViewData?.IsGlobalViewEnabled == true)
            {
                UpdateScale(Vector3.zero);
                return true;
            }

            if (allowScale && scaleDownInDistance)
            {
                // This is the distance in world units. Example: threshold 10, gap 5, distance 12
                // gives (15 - 12) / 5 = 0.4, times a scaleRatio of 1, which is shown if above
                // minScale. At a distance of 16 the method returns false and leaves the previous
                // scale unchanged.
                var zoomRatio = (iconWorldPosition - mainCamera.transform.position).magnitude;

                if (zoomRatio > zoomSettings.threshold)
                {
                    if (zoomRatio > zoomSettings.threshold + zoomSettings.thresholdGap)
                        return false;

                    var tmpNewScale = (zoomSettings.threshold + zoomSettings.thresholdGap
                                      - zoomRatio) / zoomSettings.thresholdGap;

                    var scale = tmpNewScale * scaleRatio;
                    if (scale > zoomSettings.minScale)
                        UpdateScale(new Vector3(scale, scale, scale));
                    else
                        return false;
                }
                else
                    UpdateScale(Vector3.one * scaleRatio);
            }
            else if (transform.localScale == Vector3.zero)
            {
                UpdateScale(Vector3.one);
            }

            return true;
        }
        #endregion

        #region Private Functionality

        private bool IsVisible()
        {
            try
            {
                // A null owner or a null provider counts as visible. Otherwise each must be
                // enabled and, for the owner, active.
                return enabled
                   && gameObject.activeInHierarchy
                   && (owner == null || (owner.enabled && owner.gameObject.activeInHierarchy))
                   && (worldPositionProvider == null || worldPositionProvider.enabled);
            }
            catch (Exception ex)
            {
                // Any exception is logged with scene paths, the icon hides itself and it reports
                // not visible.
                Debug.LogErrorFormat("Got exception! Path: '{0}', Owner Path: '{1}', Exception:\n{2}", gameObject.GetScenePath(), owner != null && owner.gameObject != null ? owner.gameObject.GetScenePath() : "<none>", ex);
                gameObject.SetActive(false);
                return false;
            }
        }

        private IEnumerator AutoHideJob(DateTime startupTime)
        {
            // Uses wall-clock UTC checked each frame, so Time.timeScale does not stretch the
            // delay.
            var endTime = startupTime + TimeSpan.FromSeconds(autoHideDelay);
            yield return new WaitUntil(() => DateTime.UtcNow >= endTime);

            gameObject.SetActive(false); // will cancel this coroutine automatically ('OnDisable' is called)

            // The callback is taken and cleared before it is invoked, so it fires once and may
            // assign itself again.
            var tmpOnAutoHide = onAutoHide;
            onAutoHide = null;
            autoHideJob = null;
            if (tmpOnAutoHide != null)
                tmpOnAutoHide();
        }

        private void SetParentToManager()
        {
            var manager = OverheadUIManager.instance;

            // Passing false keeps the local transform values unchanged under the manager, rather
            // than preserving the world pose.
            if (manager != null)
                transform.SetParent(manager.gameObject.transform, false);
            else
                Debug.LogWarningFormat("Overhead UI manager is not present ('{0}' ({1})).", name, GetType().Name);
        }

        private void UpdatePosition(Vector3 position)
        {
            if (transform.position != position)
                transform.position = position;
        }

        private void UpdateScale(Vector3 localScale)
        {
            if (transform.localScale != localScale)
                transform.localScale = localScale;
        }

        #endregion
    }
}
