/*
 * Drives a Unity camera rig from mouse and touch input, plus scripted moves, rotations and zooms.
 * Panning and yaw act on a pivot transform, while zoom slides this camera along its local back
 * axis and sets the pivot's pitch from curves. Update runs every frame: it reads input or flushes
 * it, then advances either a scripted move or inertia for position and for rotation, then a
 * scripted zoom, and finally applies the zoom value. The pivot is kept inside a rectangular floor
 * area, and a stash mode tweens the camera away and back. Pivot movement, rotation and the
 * scripted updates are blocked while a stash is held or its tween runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.CameraHelpers
{
    /// <summary>
    /// camera controller.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// camera move states.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 1)]
        public struct TStates
        {
            /// <summary>
            /// Any one of dragEquip, windowOpened, expand or stickToPos set to true blocks all
            /// mouse and touch camera input (see CanUpdateTouchCamera). While any of them is set,
            /// Flush runs every frame instead.
            /// </summary>
            public bool dragEquip { get; set; }
            public bool windowOpened { get; set; }
            public bool expand { get; set; }
            public bool stickToPos { get; set; }
            /// <summary>
            /// When true, AutoMoveTo, AutoRotateTo and AutoZoomTo may replace a target that is
            /// still in progress. When false, they ignore new targets until the running one
            /// finishes.
            /// </summary>
            public bool interruptAutomove { get; set; }

            /// <summary>
            /// Reset state.
            /// </summary>
            public void Reset()
            {
                dragEquip = false;
                windowOpened = false;
                expand = false;
                stickToPos = false;
                // Reset leaves interruptAutomove true, so after Awake a scripted move, rotate or
                // zoom can be retargeted at any time.
                interruptAutomove = true;
            }
        }

        #region subsettings

        /// <summary>
        /// camera move subsettings.
        /// </summary>
        [Serializable]
        public struct CameraMove
        {
            /// <summary>
            /// Only SetTouchMoveMultiplier writes this field; the touch and drag code does not read
            /// it.
            /// </summary>
            public float touchMoveMultiplier;
            /// <summary>
            /// World distance of accumulated drag beyond which a touch counts as a drag: MoveBy
            /// then disables UI input and cancels the scripted moves.
            /// </summary>
            public float moveThreshold;
            /// <summary>
            /// Scales how fast ReturnCamera pulls the pivot back once it is past the floor bounds.
            /// The step per frame is the overshoot times deltaTime times this value.
            /// </summary>
            public float returnSpeed;
            /// <summary>
            /// Fraction of the remaining distance covered per second by UpdateAutoMove. It gives an
            /// eased approach, and the move snaps to the target when deltaTime times this value
            /// reaches 1.
            /// </summary>
            public float autoMoveMultiplier;
            /// <summary>
            /// Extra margin past the padded floor half-extent that a drag may reach before it is
            /// clamped. ReturnCamera then pulls the pivot back to the padded edge.
            /// </summary>
            public float roomGap;
            /// <summary>
            /// Padding added to floorSize on each axis before halving. Both the drag limits and the
            /// spring-back boundary use it.
            /// </summary>
            public float roomSizePlus;
            /// <summary>
            /// Per-frame decay factor for the pan velocity left after a drag ends. Values of 1 or
            /// more never decay below the stop threshold in InertialMove.
            /// </summary>
            public float inertion;
        }

        /// <summary>
        /// camera rotation subsettings.
        /// </summary>
        [Serializable]
        public struct CameraRotation
        {
            /// <summary>
            /// Scales mouse-drag rotation (divided by 3) and two-finger twist rotation (degrees per
            /// second per radian of twist).
            /// </summary>
            public float rotationSpeed;
            /// <summary>
            /// Inspector yaw control. UpdateCameraTouch applies any change to it as a shortest-path
            /// rotation, and Start resets it to 0.
            /// </summary>
            [Range(0.0f, 359f)]
            public float rotationAngle;
            /// <summary>
            /// Fraction of the remaining angle covered per second by UpdateAutoRotate.
            /// </summary>
            public float autoRotationMultiplier;

            /// <summary>
            /// For a mouse drag, scales the extra glide angle set as the auto-rotate target. For a
            /// twist release, it is the per-frame decay factor of the remaining rotation.
            /// </summary>
            public float inertion;
        }

        /// <summary>
        /// camera zoom subsettings.
        /// </summary>
        [Serializable]
        public struct CameraZoom
        {
            /// <summary>
            /// Scales pinch zoom, together with the DPI coefficient and a fixed 0.1 step.
            /// </summary>
            public float zoomMultiplier;
            /// <summary>
            /// Fraction of the remaining zoom gap covered per second by UpdateAutoZoom.
            /// </summary>
            public float autoZoomSpeed;
            /// <summary>
            /// Maps the zoom value in 0..1 to the camera's distance behind the pivot. That distance
            /// is also the value sent in onCameraZoomEvent.
            /// </summary>
            public AnimationCurve zoomDistanceCurve;
            public float inertion;

            /// <summary>
            /// Maps the zoom value to the pivot's pitch in degrees. RotateForZoom writes it every
            /// frame, so other code that sets the pivot's X rotation is overwritten.
            /// </summary>
            public AnimationCurve zoomRotationCurve;
        }

        #endregion subsettings

        /// <summary>
        /// camera setup transform, pivot.
        /// </summary>
        [EditorAssigned]
        [SerializeField]
        protected Transform cameraSetupTransform;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy. With several controllers, the one that woke last
        /// wins until any of them is destroyed.
        /// </summary>
        public static CameraController instance;

        /// <summary>
        /// Raised from MoveBy on every pivot translation with the accumulated drag distance. onDrag
        /// is true once that distance passes moveThreshold.
        /// </summary>
        public event CameraController.OnCameraMoveEvent onCameraMoveEvent;

        /// <summary>
        /// Raised once when a new two-finger gesture starts, or when the finger ids change
        /// mid-gesture.
        /// </summary>
        public event Action onCameraDualTouchEvent;

        /// <summary>
        /// Raised every frame from MatchPositionToZoomValue, unless stashed, with the curve
        /// distance rather than the 0..1 zoom value.
        /// </summary>
        public event CameraController.OnCameraZoomEvent onCameraZoomEvent;

        public event Action onMoveTransformComplete;

        public event Action onTransformUnstashComplete;

        /// <summary>
        /// Length of totalMove since the current drag started. Flush resets it to 0 when input ends
        /// or is blocked.
        /// </summary>
        public float moveDistance { get; private set; }

        /// <summary>
        /// Bitmask of layers. A press that starts over an EventSystem raycast hit on one of these
        /// layers does not pan the camera.
        /// </summary>
        public LayerMask ignoreMovementOverLayers;

        public CameraMove cameraMove;
        public CameraRotation cameraRotation;
        public CameraZoom cameraZoom;

        /// <summary>
        /// centration area radius, in normalized orthogonal screen coordinates.
        /// </summary>
        public float centrationRadius;

        /// <summary>
        /// Centre of the allowed pivot area. x maps to world X and y maps to world Z.
        /// </summary>
        public Vector2 floorPosition;
        /// <summary>
        /// Full width (x, along world X) and depth (y, along world Z) of the allowed area, before
        /// roomSizePlus padding.
        /// </summary>
        public Vector2 floorSize;

        /// <summary>
        /// camera states.
        /// </summary>
        public TStates states;

        /// <summary>
        /// need set up if use outside Main.
        /// </summary>
        public bool mainCameraOn
        {
            set
            {
                // Camera.main, which the ray math here uses, finds the camera tagged MainCamera.
                // If this camera is not tagged, the ground picks use some other camera.
                SetMainCamera(value);
            }
        }

        /// <summary>
        /// 1 is nearest.
        /// </summary>
        public float CurrentZoomValue
        {
            get { return currentZoomValue; }
        }

        /// <summary>
        /// Clamped to 0..1 by scroll and pinch, but UpdateAutoZoom adds to it without clamping.
        /// Start overrides any serialized value with 0.8.
        /// </summary>
        [SerializeField]
        private float currentZoomValue;

        /// <summary>
        /// is camera auto-moving now.
        /// </summary>
        public bool isAutoMove { get; private set; }

        /// <summary>
        /// True while a single-finger or mouse drag is in progress. It tells DetectCameraMove
        /// whether to continue from the last ground point and tells MoveBy that a drag is active.
        /// </summary>
        private bool wasTouch;
        private bool wasDualTouch;
        /// <summary>
        /// Ground-plane point grabbed when the drag began. Each frame's pan delta is measured from
        /// it.
        /// </summary>
        private Vector3 wasGroundTouch = Vector3.zero;
        /// <summary>
        /// Sum of all pivot translations since the last Flush, including scripted and inertial
        /// ones.
        /// </summary>
        private Vector3 totalMove = Vector3.zero;
        /// <summary>
        /// Scripted move target on the ground: x is world X and y is world Z.
        /// </summary>
        private Vector2 targetAutoMove;

        private bool isInertMove;
        /// <summary>
        /// Pan velocity per frame captured on each drag frame. InertialMove replays and decays it
        /// after release.
        /// </summary>
        private Vector3 inertionMove = Vector3.zero;

        private bool isAutoRotate;
        private float targetAutoRotateAngle;

        /// <summary>
        /// Last twist rotation step in degrees. InertialRotate replays it after the fingers lift.
        /// </summary>
        private float inertionRotate;
        private bool isInertRot;
        /// <summary>
        /// Once a twist has passed the start threshold, this lets smaller twists keep rotating
        /// until one frame falls below it.
        /// </summary>
        private bool wasRotation;

        /// <summary>
        /// Slot 0 holds the single-finger or first-finger state, and slot 1 holds the second
        /// finger. An id of -1 marks a finger that just began, so it never matches and forces a
        /// fresh start.
        /// </summary>
        private TouchData[] touches = new TouchData[cMaxTouches];

        private bool isAutoZoom;
        private float targetAutoZoomValue;

        private float wasRotationAngle;
        /// <summary>
        /// Pivot yaw in degrees, from eulerAngles.y (0..360). It is refreshed only by RotateBy.
        /// </summary>
        private float curRotationAngle;

        private Camera selfCamera;
        private EventSystem mainEventSystem;

        /// <summary>
        /// Callback for the current scripted move. It receives true on arrival, or false when a
        /// later AutoMoveTo replaces it.
        /// </summary>
        private Action<bool> onCompleteMove;

        /// <summary>
        /// A non-zero value means a stash is active. MoveBy, RotateBy, the scripted updates and
        /// zoom positioning all return early while it is set.
        /// </summary>
        private Vector3 stashPosition = Vector3.zero;
        private Vector3 stashRotation = Vector3.zero;
        /// <summary>
        /// Duration used for the return tween in UnstashIfStashed.
        /// </summary>
        private float stashTimeOut;

        /// <summary>
        /// Holds the mask saved by ClearCullingMask. Calling ClearCullingMask twice before
        /// restoring saves 0 and loses the original mask.
        /// </summary>
        private int cullingMaskBackup;

        /// <summary>
        /// True while a stash or unstash tween is running. It blocks the same movement as a stored
        /// stash position, covering the unstash tween after the stash fields are cleared.
        /// </summary>
        private bool stashMovementOn;

        private static readonly int cMaxTouches = 2;

        /// <summary>
        /// Horizontal plane at world height 0. All screen-to-world picks intersect rays with it.
        /// </summary>
        private Plane groundPlane = new Plane(Vector3.up, Vector3.zero);

        public bool isCameraStashed
        {
            get { return stashPosition != Vector3.zero; }
        }

        /// <summary>
        /// Latched per press: it is set when the press starts over an ignored layer (or when a
        /// touch ends) and cleared on mouse release or when no touches remain.
        /// </summary>
        private bool ignoreCameraMovement;

        private List<RaycastResult> ignoreCameraMovementHitsCache = new List<RaycastResult>(8);

        public delegate void OnCameraMoveEvent(float moveDistance, bool onDrag);

        public delegate void OnCameraZoomEvent(float zoom);

        /// <summary>
        /// touch infos.
        /// </summary>
        private struct TouchData
        {
            public Vector2 position;
            public int id;
        }

        /// <summary>
        /// mono awake.
        /// </summary>
        private void Awake()
        {
            // Requires a Camera component on the same object; selfCamera is used without null
            // checks by the culling, tag and transform methods.
            selfCamera = GetComponent<Camera>();
            instance = this;

            isAutoMove = false;

            states.Reset();
        }

        void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// mono start.
        /// </summary>
        private void Start()
        {
            mainEventSystem = EventSystem.current;
            if (mainEventSystem == null)
                Debug.LogWarning("CameraController requires some EventSystem in Scene to communicate with.");

            // Overrides serialized zoom and inspector yaw each time the component starts, so
            // inspector values for these two are not kept.
            currentZoomValue = 0.8f;
            wasRotationAngle = cameraRotation.rotationAngle = 0f;
        }

        /// <summary>
        /// mono update.
        /// </summary>
        private void Update()
        {
            // When input is blocked, Flush clears the drag state every frame, but scripted moves
            // and inertia below still run.
            if (CanUpdateTouchCamera)
            {
                UpdateCameraTouch();
            }
            else
            {
                Flush();
            }

            // Scripted moves take priority over inertia. Inertia resumes only if isInertMove or
            // isInertRot is still set when the scripted move ends.
            if (isAutoMove)
            {
                UpdateAutoMove();
            }
            else if (isInertMove)
            {
                InertialMove();
            }

            if (isAutoRotate)
            {
                UpdateAutoRotate();
            }
            else if (isInertRot)
            {
                InertialRotate();
            }

            if (isAutoZoom)
            {
                UpdateAutoZoom();
            }

            // Runs every frame, so the camera's local position and the pivot's pitch always follow
            // currentZoomValue unless a stash is held or tweening.
            MatchPositionToZoomValue();
        }

        /// <summary>
        /// sets camera tag Main.
        /// </summary>
        public void SetMainCamera(bool value)
        {
            if (value)
            {
                selfCamera.tag = "MainCamera";
            }
            else
            {
                selfCamera.tag = "Untagged";
            }
        }

        /// <summary>
        /// Saves the current mask before clearing it. Pair each call with RestoreCullingMask, which
        /// writes back whatever was saved last.
        /// </summary>
        public void ClearCullingMask()
        {
            cullingMaskBackup = selfCamera.cullingMask;
            selfCamera.cullingMask = 0;
        }

        public void RestoreCullingMask()
        {
            selfCamera.cullingMask = cullingMaskBackup;
        }

        /// <summary>
        /// Immediately sets camera transform.
        /// </summary>
        /// <param name="tr"></param>
        public void SetCameraTransform(Transform tr)
        {
            selfCamera.transform.position = tr.position;
            selfCamera.transform.rotation = tr.rotation;
        }

        /// <summary>
        /// Moves camera transform to.
        /// </summary>
        public void StashCameraTransformAndMoveTo(Vector3 pos, Vector3 rotEuler, float time, float timeOut)
        {
            // Ignored while a scripted move runs or while a stash is already held, so the first
            // stored pose is the one restored.
            if (isAutoMove)
                return;

            if (stashPosition == Vector3.zero)
            {
                stashPosition = selfCamera.transform.position;
                stashRotation = selfCamera.transform.rotation.eulerAngles;
                stashTimeOut = timeOut;
                // The tweens act on this camera's own object, not the pivot. OnMoveComplete is
                // hooked only to the position tween and clears stashMovementOn.
                LeanTween.move(gameObject, pos, time).setOnComplete(OnMoveComplete);
                LeanTween.rotate(gameObject, rotEuler, time);

                stashMovementOn = true;
            }
        }

        private void OnMoveComplete()
        {
            if (onMoveTransformComplete != null)
            {
                onMoveTransformComplete();
            }

            stashMovementOn = false;
        }

        /// <summary>
        /// Moves camera transform back.
        /// </summary>
        public void UnstashIfStashed()
        {
            // Returns early while the stash tween is still running, so an unstash requested
            // mid-stash is dropped rather than queued.
            if (!isCameraStashed)
                return;

            if (stashMovementOn)
                return;
            
            if (stashPosition != Vector3.zero)
            {
                // The return uses timeOut from the stash call as its duration. The unstash event
                // fires when the position tween ends, while stashMovementOn is cleared when the
                // rotation tween ends.
                LeanTween.move(gameObject, stashPosition, stashTimeOut).setOnComplete(() =>
                {
                    if (onTransformUnstashComplete != null)
                    {
                        onTransformUnstashComplete();
                    }
                });
                LeanTween.rotate(gameObject, stashRotation, stashTimeOut).setOnComplete(() =>
                {
                    stashMovementOn = false;
                });

                // Clearing the stash right away makes isCameraStashed false at once. Movement
                // stays blocked by stashMovementOn until the rotation tween completes.
                stashPosition = Vector3.zero;
                stashRotation = Vector3.zero;

                stashMovementOn = true;
            }
            else
            {
                Debug.LogError("UnstashCameraTransform : stashPosition == Vector3.zero");
            }
        }

        /// <summary>
        /// auto move to go.
        /// </summary>
        /// <param name="go"></param>
        /// <param name="onComplete"></param>
        public void AutoMoveTo(GameObject go, Action<bool> onComplete = null)
        {
            // Only X and Z of the object's position are used; its height is ignored.
            Vector3 p = go.transform.position;
            AutoMoveTo(p.x, p.z, onComplete);
        }

        /// <summary>
        /// auto move to position.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="onComplete"></param>
        public void AutoMoveTo(float x, float y, Action<bool> onComplete = null, bool ignoreOldCallback = false)
        {
            // A stash blocks new scripted moves entirely.
            if (isAutoMove && !states.interruptAutomove)
                return;

            if (isCameraStashed)
                return;

            if (!ignoreOldCallback)
            {
                // The replaced callback is told the move did not finish. Pass ignoreOldCallback to
                // skip that notice.
                if (onCompleteMove != null)
                {
                    onCompleteMove(false);
                }
            }

            onCompleteMove = onComplete;

            isAutoMove = true;
            targetAutoMove = new Vector2(x, y);
        }

        /// <summary>
        /// auto rotate.
        /// </summary>
        /// <param name="angle"></param>
        public void AutoRotateTo(float angle)
        {
            // Unlike AutoMoveTo, this is not blocked by a stash; UpdateAutoRotate simply does
            // nothing while a stash is held.
            if (isAutoRotate && !states.interruptAutomove) return;

            isAutoRotate = true;
            var rotAngleOffset = 45;
            // Every auto-rotate target is shifted by 45 degrees. Callers pass the angle without
            // it. The mouse drag in DetectCameraMove sets its inertia target directly, without the
            // offset.
            targetAutoRotateAngle = angle + rotAngleOffset;
        }

        /// <summary>
        /// auto zoom.
        /// </summary>
        /// <param name="value"></param>
        public void AutoZoomTo(float value)
        {
            if (isAutoZoom && !states.interruptAutomove)
                return;

            isAutoZoom = true;
            targetAutoZoomValue = value;
        }

        /// <summary>
        /// set touch move multiplier.
        /// </summary>
        /// <param name="value"></param>
        public void SetTouchMoveMultiplier(float value)
        {
            cameraMove.touchMoveMultiplier = value;
        }

        /// <summary>
        /// set rotation speed.
        /// </summary>
        /// <param name="value"></param>
        public void SetRotationSpeed(float value)
        {
            cameraRotation.rotationSpeed = value;
        }

        /// <summary>
        /// set zoom mutiplier.
        /// </summary>
        /// <param name="value"></param>
        public void SetZoomMultiplier(float value)
        {
            cameraZoom.zoomMultiplier = value;
        }

        /// <summary>
        /// maybe incorrect.
        /// </summary>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        public Vector3 GetWorldOffsetForNormalizedScreenPoint(Vector2 screenPoint)
        {
            // Ground-plane offset from the point under the normalized screen position (0..1 on
            // each axis) to the point under the screen centre. For example, (0.5, 0.5) gives zero.
            // Returns zero if either ray misses the plane.
            Ray ray = Camera.main.ScreenPointToRay(
                new Vector3(Screen.width * screenPoint.x, Screen.height * screenPoint.y, 0));
            Ray centerRay = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            float enter, centerEnter;
            if (groundPlane.Raycast(ray, out enter) && groundPlane.Raycast(centerRay, out centerEnter))
            {
                Vector3 inPoint = ray.GetPoint(enter);
                Vector3 centerInPoint = centerRay.GetPoint(centerEnter);
                return centerInPoint - inPoint;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// camera setup pivot position.
        /// </summary>
        public Vector3 LookAtPoint
        {
            get { return cameraSetupTransform.position; }
        }

        /// <summary>
        /// world position in normalized camera view space and auto-center if outside of centration area.
        /// </summary>
        /// <param name="position"></param>
        public void FocusCameraOnWorldPosition(Vector3 position)
        {
            // The point's screen offset from centre is scaled so each screen edge is 1. For
            // example, on a 1920x1080 screen a point at (1440, 540) gives (0.5, 0), radius 0.5. If
            // that exceeds centrationRadius, the pivot moves to the midpoint between it and the
            // point.
            if (selfCamera != null)
            {
                Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);

                Vector3 tempVector = selfCamera.WorldToScreenPoint(position);
                Vector2 focus = new Vector2(tempVector.x, tempVector.y) - screenCenter;

                float radius;
                Vector2 normalizedFocus;

                normalizedFocus = new Vector2(focus.x / screenCenter.x, focus.y / screenCenter.y);
                radius = normalizedFocus.magnitude;

                if (radius > centrationRadius)
                {
                    Vector3 lookAt = LookAtPoint;
                    Vector3 delta = position - lookAt;
                    // Moves only halfway toward the point, so a focused object ends between the
                    // pivot and the screen centre rather than exactly centred.
                    AutoMoveTo(lookAt.x + delta.x / 2, lookAt.z + delta.z / 2);
                }
            }
        }

        /// <summary>
        /// stop all inertion and auto-move and camera heightening
        /// </summary>
        public void Stop()
        {
            // Cancels motion without calling onCompleteMove. A pending move callback stays stored
            // until the next AutoMoveTo reports it as false.
            isAutoMove = false;
            isAutoRotate = false;
            isAutoZoom = false;

            isInertMove = false;
            isInertRot = false;
        }

        /// <summary>
        /// all stop and ready.
        /// </summary>
        private void Flush()
        {
            // Re-enables UI input that a two-finger gesture or a drag past moveThreshold disabled.
            if (mainEventSystem != null && mainEventSystem.enabled == false)
                mainEventSystem.enabled = true;

            moveDistance = 0;
            totalMove = Vector3.zero;
            wasRotation = false;
            wasTouch = false;
            wasDualTouch = false;
        }

        /// <summary>
        /// call touch camera movement.
        /// </summary>
        private void UpdateCameraTouch()
        {
            bool isSingleTouch;
            bool isDualTouch;

            Vector3 delta = DetectCameraMove(out isSingleTouch, out isDualTouch);

            // Two fingers always win. A single touch is ignored right after a two-finger gesture
            // until input ends once, so lifting one finger does not turn into a pan.
            if (isDualTouch)
            {
                Stop();
                UpdateDualTouch();
            }
            else if (isSingleTouch && !wasDualTouch)
            {
                Stop();
                UpdateSingleTouch(delta.x, delta.z);
            }
            else
            {
                // On release, the twist's last step continues as rotation inertia, or the drag's
                // last velocity continues as pan inertia, unless a scripted motion is active.
                if (wasDualTouch && !isAutoRotate && !isAutoZoom)
                {
                    isInertRot = true;
                }
                else if (wasTouch && !isAutoMove)
                {
                    isInertMove = true;
                }

                Flush();
                // Spring-back runs only on frames without active input.
                ReturnCamera();
            }

            if (wasRotationAngle != cameraRotation.rotationAngle)
            {
                // The change is taken the short way round. For example, moving from 350 to 10
                // gives 10 - 350 = -340; abs > 180 gives (360 - 340) * 1 = 20, a 20 degree turn
                // rather than -340.
                float angleDelta = cameraRotation.rotationAngle - wasRotationAngle;
                if (Mathf.Abs(angleDelta) > 180)
                {
                    angleDelta = (360 - Mathf.Abs(angleDelta)) * -Mathf.Sign(angleDelta);
                }
                RotateBy(angleDelta);
            }
            wasRotationAngle = cameraRotation.rotationAngle;
        }

        /// <summary>
        /// detect camera movement.
        /// </summary>
        /// <param name="isSingleTouch"></param>
        /// <param name="isDualTouch"></param>
        /// <returns></returns>
        private Vector3 DetectCameraMove(out bool isSingleTouch, out bool isDualTouch)
        {
            Vector3 delta = Vector3.zero;
            Vector3 touchPos = Vector3.zero;
            isSingleTouch = false;
            isDualTouch = false;
            int fingerId = 0;

            if (Input.mousePresent)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Whether to ignore is decided once at press time and held until the button is
                    // released.
                    ignoreCameraMovement = ShouldIgnoreMovement(Input.mousePosition.x, Input.mousePosition.y);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    ignoreCameraMovement = false;
                }

                if (!ignoreCameraMovement)
                {
                    isSingleTouch = Input.GetMouseButton(0);
                    if (isSingleTouch)
                    {
                        touchPos = Input.mousePosition;
                    }
                }

                float scrollChange = Input.GetAxis("Mouse ScrollWheel");
                if (Mathf.Abs(scrollChange) > 0)
                {
                    isAutoZoom = false;
                    // Each scroll step adds the axis value directly to the 0..1 zoom and cancels
                    // any scripted zoom.
                    currentZoomValue = Mathf.Clamp01(currentZoomValue + scrollChange);
                }
            }

            // With both mouse and touch present, a one-finger touch overwrites the mouse position
            // and sets the finger id.
            if (Input.touchSupported)
            {
                // Marks just-started fingers with id -1 so the drag code below does not continue
                // from a stale ground point.
                RegisterTouches();

                if (Input.touchCount == 0)
                {
                    ignoreCameraMovement = false;
                }
                else if (Input.touchCount == 1)
                {
                    Touch finger = Input.GetTouch(0);
                    if (finger.phase == TouchPhase.Began)
                    {
                        if (ShouldIgnoreMovement(finger.position.x, finger.position.y))
                        {
                            ignoreCameraMovement = true;
                        }
                    }

                    if (finger.phase == TouchPhase.Ended)
                    {
                        // The release frame of a finger is ignored, so it does not add a final pan
                        // step.
                        ignoreCameraMovement = true;
                    }

                    if (!ignoreCameraMovement)
                    {
                        isSingleTouch = true;
                        touchPos = finger.position;
                        fingerId = finger.fingerId;
                    }
                }

                isDualTouch = (Input.touchCount == 2);
            }

            if (isSingleTouch && !isDualTouch)
            {
                Vector3 world = Vector3.zero;
                Ray ray = Camera.main.ScreenPointToRay(touchPos);
                float enter = 0;

                if (groundPlane.Raycast(ray, out enter))
                {
                    world = ray.GetPoint(enter);
                }

                // A new drag or a changed finger id re-anchors on the current ground point and
                // yields no movement this frame.
                if (!(wasTouch && fingerId == touches[0].id))
                {
                    wasGroundTouch = world;
                    totalMove = Vector3.zero;
                }
                else
                {
                    // The pan is the anchor minus the current ground point. For example, a finger
                    // sliding 2 units east gives delta -2 on X, moving the pivot 2 west so the
                    // grabbed ground returns under the finger.
                    delta = wasGroundTouch - world;
                    // This leaves wasGroundTouch unchanged, since world + (wasGroundTouch - world)
                    // equals the old anchor, so each frame measures against the point first
                    // grabbed.
                    wasGroundTouch = world + delta;
                }

                touches[0].position = touchPos;
                touches[0].id = fingerId;
            }

            // A secondary-button drag rotates the pivot by the mouse's horizontal motion. It then
            // sets a scripted rotate target ahead by motion times inertion, so the rotation glides
            // on after release.
            if (Input.mousePresent && Input.GetButton("Fire2"))
            {
                isAutoRotate = false;
                float mouseAxis = (Input.GetAxis("Mouse X") * cameraRotation.rotationSpeed) / 3;
                RotateBy(mouseAxis);

                // isAutoRotate was cleared just above, so this branch runs unless a scripted zoom
                // is active.
                if (!isAutoRotate && !isAutoZoom)
                {
                    isAutoRotate = true;
                    targetAutoRotateAngle = curRotationAngle + mouseAxis * cameraRotation.inertion;
                }
            }

            return delta;
        }

        private bool ShouldIgnoreMovement(float x, float y)
        {
            var eventSystem = EventSystem.current;
            // No EventSystem or an empty layer mask means nothing is ignored.
            if (eventSystem == null || ignoreMovementOverLayers.value == 0)
                return false;

            var eventData = new PointerEventData(eventSystem);
            eventData.position = new Vector2(x, y);

            eventSystem.RaycastAll(eventData, ignoreCameraMovementHitsCache);
            foreach (var hit in ignoreCameraMovementHitsCache)
            {
                // Checks the hit object's layer bit against the mask. For example, layer 5 is bit
                // 32.
                if (hit.isValid && hit.gameObject != null && (1 << hit.gameObject.layer & ignoreMovementOverLayers.value) != 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// camera return.
        /// </summary>
        private void ReturnCamera()
        {
            var delta = GetOverRoomDelta();
            // Acts only when the pivot is more than 0.001 past the padded half-extent on an axis.
            // An axis inside the bounds gets zero.
            if (delta.x > 0.001f || delta.y > 0.001f)
            {
                if (delta.x > 0.001f)
                {
                    var lookAt = LookAtPoint;
                    if (lookAt.x >= floorPosition.x)
                    {
                        // GetOverRoomDelta returns a positive overshoot. It is negated when the
                        // pivot lies on the positive side so the step points back toward the floor
                        // centre.
                        delta.x *= -1;
                    }
                }
                else
                {
                    delta.x = 0;
                }

                if (delta.y > 0.001f)
                {
                    if (LookAtPoint.z >= floorPosition.y)
                    {
                        delta.y *= -1;
                    }
                }
                else
                {
                    delta.y = 0;
                }

                // The step is proportional to the overshoot. For example, an overshoot of 2,
                // deltaTime 0.02 and returnSpeed 5 gives 0.2 this frame, easing in as the gap
                // shrinks.
                var deltaEff = new Vector3(delta.x * Time.deltaTime * cameraMove.returnSpeed, 0f,
                    delta.y * Time.deltaTime * cameraMove.returnSpeed);
                MoveBy(deltaEff.x, deltaEff.z);
            }
        }

        /// <summary>
        /// return over room delta.
        /// </summary>
        /// <returns></returns>
        private Vector2 GetOverRoomDelta()
        {
            // Distance past the padded half-size on each axis; negative values mean inside. For
            // example, with centre 0, size 10 and roomSizePlus 2, the half-size is 6, so a pivot
            // at X 8 gives 2.
            var xOverDelta = Mathf.Abs(LookAtPoint.x - floorPosition.x) -
                             (floorSize.x + cameraMove.roomSizePlus) / 2;
            var yOverDelta = Mathf.Abs(LookAtPoint.z - floorPosition.y) -
                             (floorSize.y + cameraMove.roomSizePlus) / 2;

            return new Vector2(xOverDelta, yOverDelta);
        }

        private bool CanUpdateTouchCamera
        {
            get { return !(states.dragEquip || states.windowOpened || states.expand || states.stickToPos); }
        }

        /// <summary>
        /// update single touch
        /// </summary>
        private void UpdateSingleTouch(float moveX, float moveY)
        {
            // Marks the drag active so release produces inertia and MoveBy can treat movement past
            // moveThreshold as a drag.
            wasTouch = true;

            var moveVec = new Vector3(moveX, 0, moveY);

            // Hard limits lie roomGap beyond the spring-back boundary. For example, with centre 0,
            // size 10, roomSizePlus 2 and roomGap 1, a drag can reach ±7 and ReturnCamera later
            // pulls it back to ±6.
            float roomEastLimit = floorPosition.x + (floorSize.x + cameraMove.roomSizePlus) / 2 +
                                  cameraMove.roomGap;

            float roomWestLimit = floorPosition.x - (floorSize.x + cameraMove.roomSizePlus) / 2 -
                                  cameraMove.roomGap;

            float roomNorthLimit = floorPosition.y + (floorSize.y + cameraMove.roomSizePlus) / 2 +
                                   cameraMove.roomGap;

            float roomSouthLimit = floorPosition.y - (floorSize.y + cameraMove.roomSizePlus) / 2 -
                                   cameraMove.roomGap;

            // The release velocity is this frame's step scaled by 1 - deltaTime. Frames of 1
            // second or longer leave no inertia.
            inertionMove = Time.deltaTime < 1
                ? moveVec * (1 - Time.deltaTime)
                : Vector3.zero;

            // Clamps the step so the pivot lands exactly on a limit. Inertia on a clamped axis is
            // zeroed so it does not push against the edge after release.
            if (LookAtPoint.x + moveVec.x > roomEastLimit)
            {
                moveVec.x = roomEastLimit - LookAtPoint.x;
                inertionMove.x = 0;
            }

            if (LookAtPoint.x + moveVec.x < roomWestLimit)
            {
                moveVec.x = roomWestLimit - LookAtPoint.x;
                inertionMove.x = 0;
            }

            if (LookAtPoint.z + moveVec.z > roomNorthLimit)
            {
                moveVec.z = roomNorthLimit - LookAtPoint.z;
                inertionMove.z = 0;
            }

            if (LookAtPoint.z + moveVec.z < roomSouthLimit)
            {
                moveVec.z = roomSouthLimit - LookAtPoint.z;
                inertionMove.z = 0;
            }

            MoveBy(moveVec.x, moveVec.z);
        }

        /// <summary>
        /// update double touch.
        /// </summary>
        private void UpdateDualTouch()
        {
            // Disables UI input for the whole gesture. Flush turns it back on when the gesture
            // ends.
            if (mainEventSystem != null)
                mainEventSystem.enabled = false;

            // If either finger changed, the gesture restarts so pinch and twist are not measured
            // against stored positions of other fingers.
            if (Input.GetTouch(0).fingerId != touches[0].id || Input.GetTouch(1).fingerId != touches[1].id)
                wasDualTouch = false;

            if (!wasDualTouch) //first wasDualTouch
            {
                wasRotation = false;

                if (onCameraDualTouchEvent != null)
                {
                    onCameraDualTouchEvent();
                }
            }
            else
            {
                float dist = Vector2.Distance(touches[0].position, touches[1].position);
                float currentDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);

                // Spreading the fingers raises the zoom value. The pixel change is scaled by
                // deltaTime, zoomMultiplier, the DPI coefficient and 0.1, then clamped to 0..1.
                float zoomMult = cameraZoom.zoomMultiplier * TouchHelper.GetDpiCoef();
                float zoomDelta = (currentDist - dist) * Time.deltaTime * zoomMult;
                float zoomStepMult = 0.1f;

                currentZoomValue = Mathf.Clamp01(currentZoomValue + zoomStepMult * zoomDelta);

                // rotation
                Vector2 currentVec = Input.GetTouch(1).position - Input.GetTouch(0).position;
                Vector2 delta = touches[1].position - touches[0].position;

                Vector3 v3CurrentVec = new Vector3(currentVec.x, 0f, currentVec.y);
                Vector3 v3Delta = new Vector3(delta.x, 0f, delta.y);

                if (v3CurrentVec != v3Delta)
                {
                    // The angle between the old and new finger vectors comes from the cross
                    // product's length over the product of lengths. Asin returns 0..90 degrees, so
                    // the turn direction comes from the sign of cross.y.
                    var cross = Vector3.Cross(v3CurrentVec, v3Delta);
                    float angle = Mathf.Asin(cross.magnitude / (v3CurrentVec.magnitude * v3Delta.magnitude));
                    var rotVelocity = 0.0009f;
                    // Twists of 0.0009 rad or less do not start a rotation, which filters finger
                    // jitter. Once rotating, every frame above that keeps rotating.
                    if (angle > rotVelocity || wasRotation == true)
                    {
                        cross.Normalize();
                        // Radians are converted to degrees and scaled by deltaTime and
                        // rotationSpeed. For example, 0.05 rad is about 2.86 degrees, which with
                        // deltaTime 0.02 and speed 50 gives about 2.86 degrees of yaw.
                        float touchRotAngle = angle * 180 / Mathf.PI * Time.deltaTime * cameraRotation.rotationSpeed;
                        float deltaAngle = touchRotAngle * Mathf.Sign(cross.y);
                        RotateBy(deltaAngle);
                        inertionRotate = deltaAngle;
                        wasRotation = true;
                    }
                    else
                    {
                        wasRotation = false;
                    }
                }
            }

            // Stores both fingers so next frame's pinch and twist are measured from this frame.
            touches[0].position = Input.GetTouch(0).position;
            touches[0].id = Input.GetTouch(0).fingerId;
            touches[1].position = Input.GetTouch(1).position;
            touches[1].id = Input.GetTouch(1).fingerId;

            wasDualTouch = true;
        }

        /// <summary>
        /// logic movement by.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void MoveBy(float x, float y)
        {
            // While stashed or tweening, the pivot does not move and totalMove, the move event and
            // the drag check are all skipped.
            if (stashPosition != Vector3.zero) return;
            if (stashMovementOn) return;

            var delta = new Vector3(x, 0, y);
            // Translates the pivot in world axes, so pan directions do not depend on the pivot's
            // yaw.
            cameraSetupTransform.Translate(delta, Space.World);

            totalMove += delta;
            moveDistance = totalMove.magnitude;
            if (onCameraMoveEvent != null)
            {
                onCameraMoveEvent(moveDistance, moveDistance > cameraMove.moveThreshold);
            }

            // Scripted moves and inertia also add to totalMove. Only an active drag past the
            // threshold disables UI input and cancels scripted motion, so a long drag does not
            // also count as a tap on UI.
            if (moveDistance > cameraMove.moveThreshold && wasTouch)
            {
                if (mainEventSystem != null)
                    mainEventSystem.enabled = false;

                isAutoMove = false;
                isAutoRotate = false;
                isAutoZoom = false;
            }
        }

        /// <summary>
        /// match camera position to zoom.
        /// </summary>
        private void MatchPositionToZoomValue()
        {
            if (stashPosition != Vector3.zero) return;
            if (stashMovementOn) return;

            float curve = cameraZoom.zoomDistanceCurve.Evaluate(currentZoomValue);
            // Sets the camera's local position to straight back from its parent by the curve
            // distance, replacing any local offset set elsewhere.
            transform.localPosition = Vector3.back * curve;

            if (onCameraZoomEvent != null)
            {
                onCameraZoomEvent(curve);
            }

            RotateForZoom();
        }

        /// <summary>
        /// rotation by value.
        /// </summary>
        /// <param name="value"></param>
        private void RotateBy(float value)
        {
            if (stashPosition != Vector3.zero) return;
            if (stashMovementOn) return;

            // Yaws the pivot around world up. curRotationAngle then reads back the normalized
            // 0..360 yaw that the scripted rotation measures from.
            cameraSetupTransform.Rotate(Vector3.up, value, Space.World);
            curRotationAngle = cameraSetupTransform.eulerAngles.y;
        }

        /// <summary>
        /// callback for automove.
        /// </summary>
        private void UpdateAutoMove()
        {
            if (stashPosition != Vector3.zero) return;
            if (stashMovementOn) return;

            Vector3 curPos = LookAtPoint;
            Vector3 target = new Vector3(targetAutoMove.x, 0, targetAutoMove.y);

            Vector3 delta = target - curPos;

            float deltaMag = delta.magnitude;
            // Arrival within 0.1 world units ends the move and reports success to the callback,
            // which is then cleared.
            if (deltaMag < 0.1f)
            {
                isAutoMove = false;
                if (onCompleteMove != null)
                {
                    onCompleteMove(true);
                    onCompleteMove = null;
                }
            }
            else
            {
                // Steps a fixed fraction of the remaining distance. For example, 10 units left,
                // deltaTime 0.02 and autoMoveMultiplier 5 gives a 1 unit step. When the step would
                // reach the target, it lands exactly and stops without calling the callback.
                float dist = deltaMag * Time.deltaTime * cameraMove.autoMoveMultiplier;
                delta.Normalize();
                if (dist >= deltaMag)
                {
                    MoveBy(delta.x * deltaMag, delta.z * deltaMag);
                    isAutoMove = false;
                }
                else
                {
                    MoveBy(delta.x * dist, delta.z * dist);
                }
            }
        }

        /// <summary>
        /// callback for autorotate.
        /// </summary>
        private void UpdateAutoRotate()
        {
            if (stashPosition != Vector3.zero) return;
            if (stashMovementOn) return;

            float delta = (targetAutoRotateAngle - curRotationAngle);

            if (Mathf.Abs(delta) > 180)
            {
                // Wraps to the shortest turn. For example, target 10 and current 350 give -340,
                // which becomes +20.
                delta = (360 - Mathf.Abs(delta)) * -Mathf.Sign(delta);
            }

            if (Mathf.Abs(delta) < 0.0001f)
            {
                isAutoRotate = false;
            }
            else
            {
                // Eased rotation: each frame covers deltaTime times autoRotationMultiplier of the
                // remaining angle, snapping to the target if that fraction reaches 1.
                float angle = delta * Time.deltaTime * cameraRotation.autoRotationMultiplier;

                if (Mathf.Abs(angle) >= Mathf.Abs(delta))
                {
                    RotateBy(delta);
                    isAutoRotate = false;
                }
                else
                {
                    RotateBy(angle);
                }
            }
        }

        /// <summary>
        /// callback for autozoom.
        /// </summary>
        private void UpdateAutoZoom()
        {
            if (stashPosition != Vector3.zero) return;
            if (stashMovementOn) return;

            float delta = (targetAutoZoomValue - currentZoomValue);
            if (Mathf.Abs(delta) < 0.01f)
            {
                isAutoZoom = false;
            }
            else
            {
                // Eased zoom: each frame adds deltaTime times autoZoomSpeed of the gap. Nothing
                // clamps the result here, and the zoom stops within 0.01 of the target.
                float dist = delta * Time.deltaTime * cameraZoom.autoZoomSpeed;
                currentZoomValue += dist;
                if (Mathf.Abs(dist) >= Mathf.Abs(delta))
                {
                    isAutoZoom = false;
                }
            }
        }

        /// <summary>
        /// register touches.
        /// </summary>
        private void RegisterTouches()
        {
            if (Input.touchCount == 1)
            {
                Touch finger = Input.GetTouch(0);

                if (finger.phase == TouchPhase.Began)
                {
                    // An id of -1 cannot equal a real finger id, so the next comparison in
                    // DetectCameraMove or UpdateDualTouch treats this finger as new.
                    touches[0].id = -1;
                }
            }
            else if (Input.touchCount == 2)
            {
                Touch finger = Input.GetTouch(0);
                if (finger.phase == TouchPhase.Began)
                {
                    touches[0].id = -1;
                }
                if (Input.GetTouch(1).phase == TouchPhase.Began)
                {
                    touches[1].id = -1;
                }
            }
        }

        /// <summary>
        /// rotation for zoom.
        /// </summary>
        private void RotateForZoom()
        {
            float curve = cameraZoom.zoomRotationCurve.Evaluate(currentZoomValue);

            Vector3 tmp = cameraSetupTransform.eulerAngles;
            // Keeps the pivot's current yaw and roll and replaces only its pitch with the curve
            // value.
            cameraSetupTransform.eulerAngles = new Vector3(curve, tmp.y, tmp.z);
        }

        /// <summary>
        /// callback for inertialmove.
        /// </summary>
        private void InertialMove()
        {
            // Replays the last drag step, then shrinks it by cameraMove.inertion each frame.
            // MoveBy still blocks it while stashed, but the decay continues.
            MoveBy(inertionMove.x, inertionMove.z);
            inertionMove *= cameraMove.inertion;

            if (inertionMove.magnitude < 0.0001f) isInertMove = false;
        }

        /// <summary>
        /// callback for inertialrotate.
        /// </summary>
        private void InertialRotate()
        {
            // Replays the last twist step with geometric decay. It stops once the step falls under
            // 0.01 degrees.
            RotateBy(inertionRotate);
            inertionRotate *= cameraRotation.inertion;

            if (Mathf.Abs(inertionRotate) < 0.01f) isInertRot = false;
        }
    }
}
