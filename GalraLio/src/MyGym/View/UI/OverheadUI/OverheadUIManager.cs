/*
 * Single per-scene manager that positions, hides and orders the overhead UI icons under its canvas
 * in LateUpdate. It keeps a list of IIconManage children and rebuilds it after its direct children
 * change. It sets a force-update flag, passed to each icon, when the main camera moves or rotates,
 * when the children change, or when display settings change. An icon is visible when its own flag
 * and the sorting-layer rule both allow it; hidden icons are parked at z = -1000000. The list is
 * then sorted, and active icons with positive z are reordered among the siblings to match.
 */
namespace GalraLio.MyGym.View.UI.OverheadUI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    // Very important, manager must update before LateUpdate() call of any
    // icon's transform, for which position depends on main camera.
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Overhead UI Manager")]
    public class OverheadUIManager : MonoBehaviour
    {
        /// <summary>
        /// Cleared in OnDestroy only while it still points at this manager.
        /// </summary>
        public static OverheadUIManager instance { get; private set; }

        [SerializeField] protected ZoomSettings zoomSettings;

        /// <summary>
        /// GetComponentsInChildren with a list argument replaces the list's contents, so icons that
        /// are gone drop out on each rebuild.
        /// </summary>
        private readonly List<IIconManage> icons = new List<IIconManage>(128);

        /// <summary>
        /// Starts at infinity so that the first comparison in LateUpdate differs from any real
        /// camera position; OnEnable resets it for the same reason.
        /// </summary>
        private Vector3 cachedMainCameraPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        private Quaternion cachedMainCameraRotation = Quaternion.identity;
        private bool childrenListChanged;
        private bool defaultDisplayMode = true;
        private bool forceUpdatePosition;
        private Canvas canvas;  /// Used in render mode check 
        /// <summary>
        /// Built once from the first icon's Compare method and reused for every later sort.
        /// </summary>
        private Comparison<IIconManage> sorter;

        /// <summary>
        /// Sorting layer IDs whose visibility is the opposite of defaultDisplayMode;
        /// UpdatePositionAndScale also gets false as its fourth argument for these layers.
        /// </summary>
        private readonly List<int> sortingLayerExceptions = new List<int>(8);

        #region Unity Messages
        private void Awake()
        {
            // The first manager keeps the instance; any later one destroys its own GameObject and
            // never registers.
            if (OverheadUIManager.instance != null)
            {
                Debug.LogWarningFormat("Destroying duplicate '{0}' object - only one is allowed per scene!", this.gameObject.name);
                UnityEngine.Object.Destroy(this.gameObject);
                return;
            }

            this.canvas = GetComponent<Canvas>();
            OverheadUIManager.instance = this;
        }

        private void Start()
        {
        }

        void OnDestroy()
        {
            if (icons.Count > 0)
            {
                Debug.LogFormat("Some icons are still active! Count: {0}.", icons.Count);
            }
            if (OverheadUIManager.instance == this)
            {
                OverheadUIManager.instance = null;
            }
        }

        private void OnEnable()
        {
            cachedMainCameraPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        }

        private void OnDisable()
        {
        }

        private void OnTransformChildrenChanged()
        {
            childrenListChanged = true;
        }

        private void LateUpdate()
        {
            if (OverheadUIManager.instance == null)
            {
                return;
            }

            var cam = UnityEngine.Camera.main;

            if (cam == null)
            {
                return;
            }

            var camTransform = cam.transform;
            // Only a ScreenSpaceCamera canvas passes its own camera to the icons; other render
            // modes pass null.
            var renderCam = (canvas.renderMode == RenderMode.ScreenSpaceCamera) ? canvas.worldCamera : null;

            if ((camTransform.position != cachedMainCameraPosition) || (camTransform.rotation != cachedMainCameraRotation))
            {
                cachedMainCameraPosition = camTransform.position;
                cachedMainCameraRotation = camTransform.rotation;
                forceUpdatePosition = true;
            }

            if (childrenListChanged)
            {
                // Passing true includes inactive children.
                gameObject.GetComponentsInChildren(true, icons);
                forceUpdatePosition = true;
                childrenListChanged = false;
            }

            // Update positions
            {
                foreach (var icon in icons)
                {
                    // First check if current icon is visible currently
                    var visible = icon.IsVisible &&
                                  CheckSortingLayerVisibility(icon.SortingLayer);

                    // Then compute its position
                    if (visible)
                    {
                        // The icon's own result can still hide it; false sends it to the parked
                        // position below.
                        visible = icon.UpdatePositionAndScale(cam, renderCam, forceUpdatePosition,
                            !sortingLayerExceptions.Contains(icon.SortingLayer), zoomSettings);
                    }

                    if (!visible)
                    {
                        // Hide icon if its not visible (well actually move it to very far away position)
                        var position = icon.Transform.position;

                        // Every hidden icon is moved away; one already at the far position is
                        // left there.
                        if (position.z != -1000000f)
                        {
                            icon.Transform.position = new Vector3(0.0f, 0.0f, -1000000f);
                        }
                    }
                }
            }

            // Sorting
            if (icons.Count > 1)
            {
                if (sorter == null)
                {
                    // Compare is bound to whichever icon was first at that moment and is reused as
                    // the list changes.
                    sorter = icons[0].Compare;
                }
                icons.InsertionSort(sorter);

                for (int i = 0; i < icons.Count; i++)
                {
                    var icon = icons[i];
                    var iconTransform = icon.Transform;
                    // Only active icons with positive z are reordered; parked icons sit at
                    // negative z and keep their sibling slot.
                    if (iconTransform.gameObject.activeSelf)
                    {
                        if (iconTransform.position.z > 0f)
                        {
                            // Offset by one, so the sorted icons start at sibling index 1.
                            iconTransform.SetSiblingIndex(i + 1);
                        }
                    }
                }
            }
        }
        #endregion

        public void SetDefaultDisplayMode(bool defaultToShowAll)
        {
            // Takes effect on the next LateUpdate, through the forced update.
            defaultDisplayMode = defaultToShowAll;
            forceUpdatePosition = true;
        }

        public void ClearLayerExceptions()
        {
            sortingLayerExceptions.Clear();
            forceUpdatePosition = true;
        }

        /// <summary>
        /// Duplicate IDs are ignored, but the force flag is set either way.
        /// </summary>
        public void AddSortingLayerException(int sortingLayerID)
        {
            if (!sortingLayerExceptions.Contains(sortingLayerID))
            {
                sortingLayerExceptions.Add(sortingLayerID);
            }

            forceUpdatePosition = true;
        }

        private bool CheckSortingLayerVisibility(int sortingLayerID)
        {
            // With defaultDisplayMode true, an exception layer gives false and any other layer
            // gives true; with it false, the results are reversed.
            return !sortingLayerExceptions.Contains(sortingLayerID) ? defaultDisplayMode : !defaultDisplayMode;
        }
    }
}
