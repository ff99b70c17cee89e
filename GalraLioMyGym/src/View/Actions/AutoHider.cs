/*
 * Shows or hides an object's renderers and colliders, or a single UI Image, depending on which
 * side of a set of planes through the object the main camera is on. Init builds the planes from
 * the object's transform and collects the child components. Update rebuilds the planes when the
 * transform moves: always in edit mode, and in play mode only when asked. While playing, it
 * re-tests visibility only when the camera moves or the planes change. SetState writes the result
 * out, and only when visibility actually flips.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Actions
{
    /// <summary>
    /// Hides game object when it is invisible for main camera
    /// and show game object when game object goes to main camera visibility
    /// </summary>
    [DisallowMultipleComponent]
	[ExecuteInEditMode]
	[AddComponentMenu("Kingdom/View/Actions/Auto Hider")]
    public class AutoHider : MonoBehaviour
    {
        /// <summary>
        /// Angles around the up axis that define the visibility planes
        /// </summary>
        public float[] directions;
        /// <summary>
        /// Inverse GameObject visibility
        /// </summary>
        public bool invert;
        /// <summary>
        /// Alternative way to hide gameobject instead of renderer
        /// </summary>
        public Image deactivateObject;

        /// <summary>
        /// When true, play mode also rebuilds the planes whenever the object moves or turns.
        /// Otherwise they are built once and stay fixed in world space while playing.
        /// </summary>
        public bool recalculatePlanesOnTransformChanges = false;

        /// <summary>
        /// Placeholders until Init records the real transform; Update compares against these to
        /// detect movement.
        /// </summary>
        private Vector3 cachedOwnPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        private Quaternion cachedOwnRotation = new Quaternion(0,0,0,-1);
        private Vector3 cachedCameraPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

        /// <summary>
        /// One plane per entry in directions. Stays null when directions is null or empty, because
        /// every caller clears it before Init.
        /// </summary>
        Plane[] planes;
        Renderer[] renderers;
        Collider[] colliders;

        /// <summary>
        /// Last visibility applied by SetState. Null forces the next play-mode Update to evaluate
        /// and apply visibility, even if the camera has not moved.
        /// </summary>
        bool? wasVisible;

        /// <summary>
        /// OnEnable has already built the planes; Start builds them again. When playing, it
        /// switches the component off if there is nothing to hide, then puts everything into the
        /// default state: shown, or hidden if invert is set.
        /// </summary>
        void Start()
        {
            planes = null;
            if (!Init() && Application.isPlaying)
            {
                enabled = false;
            }
            if (Application.isPlaying)
            {
                SetState(!invert, true);
            }
        }

        /// <summary>
        /// Clearing wasVisible makes a later enable start from scratch. The reset passes false, so
        /// colliders keep whatever state they had; only renderers or the Image go back to the
        /// default.
        /// </summary>
        void OnDisable()
        {
            wasVisible = null;
            if (Application.isPlaying)
            {
                SetState(!invert, false);
            }
        }

        void OnEnable()
        {
            planes = null;
            Init();
        }

        void Update()
        {
            bool isConfigChanged = false;
            // Edit mode always tracks transform changes, so the planes follow the object while it
            // is being placed.
            if (!Application.isPlaying || recalculatePlanesOnTransformChanges)
            {
                if (cachedOwnPosition != transform.position || cachedOwnRotation != transform.rotation)
                {
                    planes = null;
                    // In edit mode a failed Init leaves the component running, so directions
                    // filled in later still take effect.
                    if (!Init() && Application.isPlaying)
                    {
                        enabled = false;
                    }
                    else
                    {
                        isConfigChanged = true;
                    }
                }
            }
                
            if (Application.isPlaying && Camera.main != null)
            {
                if (planes != null && planes.Length > 0 && (renderers != null || colliders != null))
                {
                    var newCameraPosition = Camera.main.transform.position;
                    // Visibility is recomputed only on the first evaluation, when the camera has
                    // moved, or when the planes were rebuilt this frame.
                    if ((!wasVisible.HasValue || cachedCameraPosition != newCameraPosition)
                        || isConfigChanged)
                    {
                        bool isVisible = CalculateVisibility(newCameraPosition);
                        if (!wasVisible.HasValue || wasVisible.Value!=isVisible) {
                            SetState(isVisible, true);
                            wasVisible = isVisible;
                        }
                        cachedCameraPosition = newCameraPosition;
                    }
                }
                else
                {
                    // Without planes there is nothing to test, so the component stops until it is
                    // enabled again.
                    enabled = false;
                }
            }
        }

        bool Init()
        {
            cachedOwnPosition = transform.position;
            cachedOwnRotation = transform.rotation;
            if ( directions != null
                && directions.Length > 0 )
            {
                planes = new Plane[directions.Length];
                for (var i = 0; i < directions.Length; ++i)
                {
                    // The back direction is turned by the angle around the up axis, then by the
                    // object's rotation. With no rotation, angle 0 gives normal (0,0,-1) and angle
                    // 90 gives (-1,0,0).
                    var normal = ( transform.rotation * Quaternion.AngleAxis(directions[i], Vector3.up) * Vector3.back ).normalized;
                    planes[i] = new Plane(normal, transform.position);
                }
                // Inactive children are included, so parts that are currently hidden are found
                // too.
                renderers = GetComponentsInChildren<Renderer>(true);
                colliders = GetComponentsInChildren<Collider>(true);
                // Colliders alone do not count; success needs at least one renderer or an assigned
                // Image.
                return planes != null &&
                       planes.Length > 0 &&
                       ( ( renderers != null && renderers.Length > 0) ||
                         ( deactivateObject != null ) );
            }
            return false;
        }

        /// <summary>
        /// True when the camera is on the back side of at least one plane, so the object is hidden
        /// only when the camera is on the normal side of every plane; invert flips this. With one
        /// plane of normal (0,0,-1) at the origin, a camera at z = -10 hides the object and one at
        /// z = 5 shows it.
        /// </summary>
        bool CalculateVisibility(Vector3 cameraPosition)
        {
            bool noSides = false;
            foreach (var plane in planes)
            {
                noSides |= (!plane.GetSide(cameraPosition));
            }
            noSides ^= invert;
            return noSides;
        }

        /// <summary>
        /// When an Image is assigned, only it is toggled, and renderers and colliders are left
        /// alone.
        /// </summary>
        void SetState(bool state, bool changeColliderStates=true)
        {
            if (null != deactivateObject)
            {
                deactivateObject.enabled = state;
            } else
            {
                if (null != renderers)
                {
                    foreach (var rend in renderers)
                    {
                        rend.enabled = state;
                    }
                }
                if (null != colliders && changeColliderStates)
                {
                    foreach (var collider in colliders)
                    {
                        collider.enabled = state;
                    }
                }
            }
        }
    }
}
