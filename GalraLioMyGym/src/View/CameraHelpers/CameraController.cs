/*
 * Drives a rig camera in which a pivot (cameraSetupTransform) is slid over the ground, turned
 * about the vertical axis and tilted. The camera object itself sits at a curve-driven distance
 * along its local back axis. Callers and CameraMovement animations push targets through
 * TryUpdatePositionDelta, TryUpdateZoom and RotateBy, and Update eases the pivot and reapplies
 * zoom every frame. A stash mode uses LeanTween to move this object to a given pose and later
 * back; while stashed or tweening, zoom placement and rotation are suspended. The static instance
 * is set in Awake and cleared in OnDestroy.
 */
using System;
using GalraLio.Utils;
using GalraLio.MyGym.View.CameraHelpers;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public class CameraController : MonoBehaviour, IGameCamera
    {
        /// <summary>
        /// Set to this component in Awake and to null in OnDestroy. With several controllers it
        /// holds whichever woke last, until any one is destroyed.
        /// </summary>
        public static IGameCamera instance;

        [SerializeField] [EditorAssigned] protected Transform cameraSetupTransform;
        [SerializeField] public LayerMask ignoreMovementOverLayers;
        [SerializeField] public CameraMove cameraMove;
        [SerializeField] public CameraZoom cameraZoom;
        [SerializeField] public CameraRotation cameraRotation;

        /// <summary>
        /// Normalized screen distance from the centre beyond which FitToViewport recentres. A value
        /// of 1 reaches a screen edge along one axis.
        /// </summary>
        [SerializeField] protected float centrationRadius;

        [SerializeField] [EditorAssigned] [Tooltip("Used as center of bounding sphere")] private Vector3 cameraOrigin;
        /// <summary>
        /// Radius of the sphere around cameraOrigin that TryUpdatePositionDelta clamps the pivot's
        /// target position to.
        /// </summary>
        [SerializeField] [EditorAssigned] private float cameraMovementRadius;
        [SerializeField] [EditorAssigned] private Camera uiCamera;
        public Camera UiCamera => uiCamera;

        [SerializeField] [Range(0f, 1f)] [Tooltip("Ranged from 0 (camera far from ground) to 1 (camera close to ground)")]
        protected float currentZoomValue;

        /// <summary>
        /// Bounds applied by TryUpdateZoom. LimitCameraZoom narrows them and ResetZoomLimits
        /// restores the full 0..1 range.
        /// </summary>
        private float minZoom = 0f;
        private float maxZoom = 1f;
        /// <summary>
        /// Set by other code. A drag or an open window stops easing in Update, and
        /// ManualInputForbidden rejects Manual-origin requests.
        /// </summary>
        public TStates states;
        private float inertionRotate;
        /// <summary>
        /// Movement summed over the current easing run. Flush resets it once motion settles or is
        /// blocked, and its length feeds moveDistance.
        /// </summary>
        private Vector3 totalMove = Vector3.zero;
        private Camera selfCamera;
        private bool ignoreCameraMovement;
        /// <summary>
        /// Pivot position captured in Awake; PositionDelta is measured from it.
        /// </summary>
        private Vector3 defaultPos;
        /// <summary>
        /// Animation currently driving the camera, kept so a new request can interrupt it.
        /// </summary>
        private CameraMovement currentAutoMove;

        private Plane plane;

        #region Properties

        private Plane groundPlane = new Plane(Vector3.up, Vector3.zero);

        public event OnCameraMoveEvent OnCameraMoveEvent;
        public event Action onCameraDualTouchEvent;
        public event OnCameraZoomEvent onCameraZoomEvent;
        public float CurrentZoomValue => currentZoomValue;
        public event Action onMoveTransformComplete;
        public event Action onTransformUnstashComplete;

        public float moveDistance { get; private set; }
        /// <summary>
        /// Offset from defaultPos that Update eases toward. Update replaces it with the offset
        /// actually reached, so the pivot keeps moving only while callers keep setting new targets.
        /// </summary>
        public Vector3 PositionDelta { get; private set; }
        public bool mainCameraOn { set { SetMainCamera(value); } }

        public int CameraCullingMask
        {
            get { return selfCamera != null ? selfCamera.cullingMask : 0; }
            set { if (selfCamera != null) selfCamera.cullingMask = value; }
        }

        #region Stash

        private Vector3 stashPosition;
        private Vector3 stashRotation;        
        private float stashTimeOut;
        private bool stashMovementOn = false;

        /// <summary>
        /// A stored position of exactly Vector3.zero reads as not stashed.
        /// </summary>
        public bool IsCameraStashed => stashPosition != Vector3.zero;

        #endregion

        public float RotationAngle { get; private set; }

        #region IGameCamera implementation

        /// <summary>
        /// Always false here, so StashCameraTransformAndMoveTo never skips because of it.
        /// </summary>
        public bool IsAutoMoving => false;

        public Vector3 LookAtPoint => cameraSetupTransform.position;

        #endregion

        public bool MovementAllowed => !states.dragEquip && !states.windowOpened;

        #endregion

        public void LimitCameraZoom(float min, float max)
        {
            minZoom = min;
            maxZoom = max;
        }

        public void ResetZoomLimits()
        {
            minZoom = 0f;
            maxZoom = 1f;
        }

        private void Awake()
        {
            plane = new Plane(Vector3.up, Vector3.zero);
            selfCamera = GetComponent<Camera>();
            instance = this;
            defaultPos = cameraSetupTransform.position;
        }

        private void OnDestroy()
        {
            instance = null;
        }

        private void Start()
        {
            RotationAngle = cameraSetupTransform.eulerAngles.y;
        }

        [UsedImplicitly]
        public void Update()
        {
            if (MovementAllowed)
            {
                // With t = smoothness * deltaTime, for example 10 * 0.016 = 0.16, each frame
                // covers 16% of the remaining distance. Vector3.Lerp clamps t above 1.
                Vector3 output = Vector3.Lerp(
                    cameraSetupTransform.transform.position,
                    defaultPos + PositionDelta,
                    cameraMove.smoothness * Time.deltaTime);

                PositionDelta = output - defaultPos;

                Vector3 posDelta = output - cameraSetupTransform.transform.position;

                // A step shorter than about 0.003 units (squared length 0.00001) counts as
                // settled. The move counters reset and no event fires.
                if (posDelta.sqrMagnitude < 0.00001f)
                {
                    this.Flush();
                }
                else
                {
                    cameraSetupTransform.transform.position = output;
                    totalMove += posDelta;
                    moveDistance = totalMove.magnitude;
                    // Listeners get the distance of this run and whether it has passed
                    // moveThreshold.
                    OnCameraMoveEvent?.Invoke(moveDistance, moveDistance > cameraMove.moveThreshold);
                }
            }
            else
            {
                this.Flush();
            }

            // This runs even when movement is blocked, so zoom distance and tilt still follow
            // currentZoomValue.
            MatchPositionToZoomValue();
        }

        /// <summary>
        /// Clamps the requested target to the movement sphere and stores it as PositionDelta.
        /// Requests rejected for forbidden Manual input or a blocking animation leave PositionDelta
        /// unchanged. Example: origin (0,0,0), radius 10, defaultPos zero and delta (12,0,0) store
        /// (10,0,0) and return false.
        /// </summary>
        public bool TryUpdatePositionDelta(Vector3 delta, InputOrigin origin)
        {
            if (states.ManualInputForbidden && origin == InputOrigin.Manual)
                return false;

            // Requests other than AutoMove cancel a running interruptable animation first. The
            // animation's own AutoMove updates skip this so it does not cancel itself.
            if (origin != InputOrigin.AutoMove && !this.TryInterruptAutoMove(false))
                return false;

            bool overflow = false;

            Vector3 newPlayerRotation = defaultPos + delta;
            newPlayerRotation -= cameraOrigin;
            float unclampedMagnitude = newPlayerRotation.magnitude;
            newPlayerRotation = Vector3.ClampMagnitude(newPlayerRotation, cameraMovementRadius);

            // A target at or beyond the radius before clamping is what flags overflow.
            if (unclampedMagnitude >= cameraMovementRadius)
                overflow = true;

            newPlayerRotation += cameraOrigin;
            PositionDelta = newPlayerRotation - defaultPos;
            return !overflow;
        }

        /// <summary>
        /// Returns false only for an incomplete, non-interruptable move without forceInterrupt.
        /// Otherwise any running move is interrupted and true is returned.
        /// </summary>
        private bool TryInterruptAutoMove(bool forceInterrupt, bool ignoreMoveCallback = false)
        {
            if (currentAutoMove != null && !currentAutoMove.Completed)
            {
                if (!currentAutoMove.CanBeInterrupted && !forceInterrupt)
                {
                    Debug.LogWarning("automove non-interruptable, ignoring request");
                    return false;
                }

                currentAutoMove.Interrupt(ignoreMoveCallback);
            }

            return true;
        }

        /// <summary>
        /// Replaces the current animation with movement and starts it. It returns null, leaving the
        /// old one running, when that one can't be interrupted; IgnoreOldCallback suppresses the
        /// old move's OnComplete(false).
        /// </summary>
        public Sequence Animate(CameraMovement movement, bool forceInterrupt = false)
        {
            if (!TryInterruptAutoMove(forceInterrupt, movement.IgnoreOldCallback))
                return null;

            currentAutoMove = movement;
            return currentAutoMove.PerformOn(this);
        }

        public void CenterCameraOn(Vector3 point, Action<bool> onComplete = null, bool ignoreOldCallback = false, bool interruptable = false)
        {
            GalraLio.Debug.Log($"centering on {point}");
            Animate(new CameraMovement
            {
                Position = point,
                OnComplete = onComplete,
                IgnoreOldCallback = ignoreOldCallback,
                Interruptable = interruptable
            }, forceInterrupt: false);
        }

        /// <summary>
        /// Recentres only when the point lies farther than centrationRadius from the screen centre
        /// in normalized units. For example, on 1920x1080 a point at (1440,540) gives (0.5,0),
        /// distance 0.5. The target is then a point 0.5 units short of the position, back toward
        /// the pivot. Otherwise, or without a Camera, onComplete(false) fires at once.
        /// </summary>
        public void FitToViewport(Vector3 position, Action<bool> onComplete = null)
        {
            if(selfCamera != null) {
                Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
                var screenPos3 = selfCamera.WorldToScreenPoint(position);
                Vector2 screenPos = new Vector2(screenPos3.x, screenPos3.y);
                Vector2 delta = screenPos - screenCenter;
                float normalizedDistance = new Vector2(delta.x / screenCenter.x, delta.y / screenCenter.y).magnitude;
                if (normalizedDistance > centrationRadius) {
                    float stopShortDistance = 0.5f;
                    var cameraPosition = LookAtPoint;
                    var direction = (position - cameraPosition).normalized;
                    var newPosition = position - direction * stopShortDistance;
                    CenterCameraOn(newPosition, onComplete);
                    return;
                }
            }
            onComplete?.Invoke(false);
        }

        /// <summary>
        /// Places this object at (0,0,-distance) locally, with the distance taken from the curve at
        /// currentZoomValue, reports that distance and tilts the pivot. It is skipped while stashed
        /// or during a stash tween, so LeanTween alone moves the transform then.
        /// </summary>
        private void MatchPositionToZoomValue()
        {
            if (stashPosition != Vector3.zero)
            {
                return;
            }

            if (stashMovementOn)
            {
                return;
            }

            float outZoom = cameraZoom.zoomDistanceCurve.Evaluate(currentZoomValue);
            transform.localPosition = -Vector3.forward * outZoom;
            onCameraZoomEvent?.Invoke(outZoom);
            this.RotateForZoom();
        }

        /// <summary>
        /// Only stores the clamped value; Update applies it on the next frame. With limits
        /// 0.2..0.8, a request of 1 becomes 0.8.
        /// </summary>
        public void TryUpdateZoom(float value, InputOrigin origin)
        {
            if (states.ManualInputForbidden && origin == InputOrigin.Manual)
                return;

            currentZoomValue = Mathf.Clamp(value, minZoom, maxZoom);
        }

        /// <summary>
        /// Turns the pivot by value degrees about world up and records the resulting yaw. It is
        /// ignored while stashed, during a stash tween, or for forbidden Manual input.
        /// </summary>
        public void RotateBy(float value, InputOrigin origin)
        {
            if (stashPosition != Vector3.zero)
            {
                return;
            }

            if (stashMovementOn)
            {
                return;
            }

            if (states.ManualInputForbidden && origin == InputOrigin.Manual)
                return;

            cameraSetupTransform.Rotate(Vector3.up, value);
            RotationAngle = cameraSetupTransform.eulerAngles.y;
        }

        /// <summary>
        /// Rotates by the plain difference of the two normalized angles, so the turn direction
        /// follows however NormalizedAngle wraps them.
        /// </summary>
        public void RotateTo(float angle, InputOrigin origin)
        {
            float currentAngle = angle.NormalizedAngle();
            this.RotateBy(currentAngle - RotationAngle.NormalizedAngle(), origin);
        }

        /// <summary>
        /// Sets the pivot's pitch from the rotation curve at the current zoom, keeping yaw and
        /// roll.
        /// </summary>
        private void RotateForZoom()
        {
            float outX = cameraZoom.zoomRotationCurve.Evaluate(currentZoomValue);
            var curEuler = cameraSetupTransform.eulerAngles;
            cameraSetupTransform.eulerAngles = new Vector3(outX, curEuler.y, curEuler.z);
        }

        /// <summary>
        /// The MainCamera tag decides what Camera.main returns, which
        /// GetWorldOffsetForNormalizedScreenPoint depends on.
        /// </summary>
        public void SetMainCamera(bool value)
        {
            if (value) {
                selfCamera.tag = "MainCamera";
            } else {
                selfCamera.tag = "Untagged";
            }
        }

        /// <summary>
        /// Puts the pivot where otherTransform's forward ray meets the ground plane and copies its
        /// orientation. With ignoreZoom, pitch comes from the zoom curve instead. Nothing changes
        /// if the ray misses the plane.
        /// </summary>
        public void SetCameraTransform(Transform otherTransform, bool ignoreZoom = false)
        {
            var ray = new Ray(otherTransform.position, otherTransform.forward);

            if (groundPlane.Raycast(ray, out float dist))
            {
                cameraSetupTransform.position = ray.GetPoint(dist);

                if (ignoreZoom)
                {
                    Vector3 targetEuler = otherTransform.rotation.eulerAngles;
                    cameraSetupTransform.eulerAngles = new Vector3(
                         cameraZoom.zoomRotationCurve.Evaluate(currentZoomValue),
                        targetEuler.y,
                        targetEuler.z);
                }
                else
                {
                    cameraSetupTransform.rotation = otherTransform.rotation;
                }

                this.RotationAngle = cameraSetupTransform.eulerAngles.y;

                selfCamera.transform.localRotation = Quaternion.identity;
                // Without ignoreZoom the distance is the ray length clamped between the curve's
                // values at zoom 1 and zoom 0. For example, a curve spanning 5..30 and a ray of 40
                // gives 30.
                selfCamera.transform.localPosition = new Vector3(
                    0, 
                    0, 
                    -(ignoreZoom? this.currentZoomValue : Mathf.Clamp(dist, cameraZoom.zoomDistanceCurve.Evaluate(1f), cameraZoom.zoomDistanceCurve.Evaluate(0f))));
            }
        }

        /// <summary>
        /// Records the camera's world position and rotation, then tweens this object to pos and
        /// rotEuler over time seconds. timeOut is kept as the duration of the later return trip. It
        /// does nothing while a stash is already held.
        /// </summary>
        public void StashCameraTransformAndMoveTo(Vector3 pos, Vector3 rotEuler, float time, float timeOut)
        {
            if (IsAutoMoving)
            {
                return;
            }

            if (stashPosition != Vector3.zero)
            {
                return;
            }

            stashPosition = selfCamera.transform.position;
            stashRotation = selfCamera.transform.transform.rotation.eulerAngles;
            stashTimeOut = timeOut;
            // Only the move tween's completion raises onMoveTransformComplete and clears
            // stashMovementOn.
            LeanTween.move(this.gameObject, pos, time).setOnComplete(OnMoveComplete);
            LeanTween.rotate(this.gameObject, rotEuler, time);
            stashMovementOn = true;
        }

        private void OnMoveComplete()
        {
            this.onMoveTransformComplete?.Invoke();
            stashMovementOn = false;
        }

        /// <summary>
        /// Tweens back to the stored pose over stashTimeOut and clears the stash at once; it is
        /// ignored while a stash tween runs. The move tween raises onTransformUnstashComplete, and
        /// the rotate tween clears stashMovementOn, after which zoom and rotation resume.
        /// </summary>
        public void UnstashIfStashed()
        {
            if (!IsCameraStashed)
                return;

            if (stashMovementOn == true)
                return;

            if (stashPosition != Vector3.zero)
            {
                LeanTween.move(
                    this.gameObject, 
                    stashPosition, 
                    stashTimeOut).setOnComplete(
                        () =>
                        {
                            this.onTransformUnstashComplete?.Invoke();
                        });
                LeanTween.rotate(this.gameObject, stashRotation, stashTimeOut).setOnComplete(() => stashMovementOn = false);
                stashPosition = Vector3.zero;
                stashRotation = Vector3.zero;
                stashMovementOn = true;
            }
            else
            {
                GalraLio.Debug.LogError("UnstashCameraTransform : stashPosition == Vector3.zero");
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(LookAtPoint, 0.05f);
            Gizmos.DrawWireSphere(transform.position, 0.05f);
            Gizmos.DrawRay(transform.position, transform.forward * 3f);
            Gizmos.DrawWireSphere(new Vector3(cameraOrigin.x, 0, cameraOrigin.z), cameraMovementRadius);
        }

        /// <summary>
        /// Takes a point in 0..1 screen units and returns the ground-plane vector from where its
        /// ray hits the ground to where the centre ray does, using Camera.main. The screen centre
        /// (0.5,0.5) gives zero, as does a ray that misses the plane.
        /// </summary>
        public Vector3 GetWorldOffsetForNormalizedScreenPoint(Vector2 screenPoint)
        {
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(screenPoint.x * Screen.width, screenPoint.y * Screen.height, 0));
            Ray midRay = Camera.main.ScreenPointToRay(new Vector3(0.5f * Screen.width, 0.5f * Screen.height, 0));
            if (groundPlane.Raycast(ray, out float rayDist)
                && groundPlane.Raycast(midRay, out float midRayDist))
            {
                Vector3 pos = ray.GetPoint(rayDist);
                Vector3 posMid = midRay.GetPoint(midRayDist);
                return posMid - pos;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Resets the per-run move counters so the next movement is measured from zero.
        /// </summary>
        private void Flush()
        {
            this.moveDistance = 0f;
            this.totalMove = Vector3.zero;
        }

        #region Nested classes

        public struct TStates
        {
            public bool dragEquip { get; set; }
            public bool windowOpened { get; set; }
            public bool ManualInputForbidden { get; set; }
        }

        /// <summary>
        /// Update uses smoothness as the per-second easing rate, and OnCameraMoveEvent compares
        /// distance against moveThreshold.
        /// </summary>
        [Serializable]
        public struct CameraMove
        {
            public float twistThreshold;
            public float pinchThreshold;
            public float moveMultiplier;
            [Range(1, 25)] public float smoothness;
            public float moveThreshold;
        }

        [Serializable]
        public struct CameraRotation
        {
            public float rotationSpeed;
            [Range(0, 359)] public float rotationAngle;
        }

        /// <summary>
        /// Both curves are sampled with currentZoomValue in 0..1. The distance curve gives the
        /// camera's offset behind the pivot, and the rotation curve gives the pivot's pitch in
        /// degrees.
        /// </summary>
        [Serializable]
        public struct CameraZoom
        {
            public float zoomMultiplier;
            public AnimationCurve zoomDistanceCurve;
            public AnimationCurve zoomRotationCurve;
        }

        #endregion
    }
}
