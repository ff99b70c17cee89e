/*
 * A camera input mode. One-finger drags pan the camera across the y = 0 plane, pinches and
 * mouse-wheel steps zoom, and twists and right-button mouse motion rotate. A touch start records
 * an anchor: the plane hit relative to the camera, plus the camera's position delta. Each drag
 * then sends that saved delta plus the scaled shift of the plane hit since the anchor. When
 * movement is blocked or a move is rejected, needReset makes the next drag re-anchor. The
 * EventSystem is switched off while panning and switched back on at touch up.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Controllers.Modes;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Galralio.FairyChef.Controllers.Modes
{
    public class CameraDragMode : DragMode
    {
        private CameraController camera;
	    private Vector3 dragStartPosition;
	    private Plane plane;
	    private float totalZoom = 0;
	    private Vector3 zoomDelta;
        private Vector3 positionDelta;
	    private bool isDragging;
	    /// <summary>
	    /// Set when dragging is blocked, a move is rejected, or a drag ends with two touches. The
	    /// next allowed OnDrag calls StartDragging before moving.
	    /// </summary>
	    private bool needReset = false;
	    private Vector3 dragStartPositionDelta;
        private readonly List<RaycastResult> ignoreCameraMovementHitsCache = new List<RaycastResult>(8);

        public override void Start()
        {
            camera = CameraController.instance as CameraController;
            plane = new Plane(Vector3.up, Vector3.zero);
        }

        public override void CleanUp()
        {
        }

        private void OnCameraCentered(Vector3 vector3)
        {
            GalraLio.Debug.Log($"camera centered on {vector3}");

            positionDelta += vector3;
        }

        public override void EditorUpdate()
        {
            base.EditorUpdate();
            if (Input.mousePresent && Input.GetButton("Fire2"))
            {
                // The horizontal mouse axis is scaled by rotationSpeed and divided by 3. A zero
                // result makes no RotateBy call.
                float _rotation = Input.GetAxis("Mouse X") * camera.cameraRotation.rotationSpeed / 3f;

                if (!_rotation.Equals(0))
                {
                    camera.RotateBy(_rotation, InputOrigin.Manual);
                }
            }
        }

        public override void OnDrag(Gesture gesture)
        {
            if (CantDrag())
            {
                needReset = true;
                return;
            };
            // Pans only after StartDragging has set isDragging, and only while at most one finger
            // is down.
            if (isDragging && (gesture.touchCount <= 1))
            {
                if (needReset)
                {
                    StartDragging(gesture);
                    needReset = false;
                }

                if (EventSystem.enabled)
                {
                    EventSystem.enabled = false;
                }
                Ray _ray = UnityEngine.Camera.main.ScreenPointToRay(gesture.position);
                float _dist;
                if (plane.Raycast(_ray, out _dist))
                {
                    var _pos = _ray.GetPoint(_dist) - camera.transform.position;
                    // Example: anchor (2,0,5), current hit (1,0,3) and moveMultiplier 1 give a
                    // delta of (1,0,2). Its y is dropped, and it is added to the position delta
                    // saved at anchoring.
                    var _delta = (dragStartPosition - _pos) * camera.cameraMove.moveMultiplier;
                    var _isRejected = !camera.TryUpdatePositionDelta(
                    new Vector3(_delta.x, 0,
                    _delta.z) + dragStartPositionDelta, InputOrigin.Manual);
                    // A rejected move leaves the anchor stale, so the next drag re-anchors from
                    // the camera's current position delta.
                    if (_isRejected)
                    {
                        needReset = true;
                    }
                }
            }
        }

        private bool CantDrag()
        {
            return !camera.MovementAllowed;
        }

        public override void OnDragEnd(Gesture gesture)
        {
            switch (gesture.touchCount)
            {
                // A one-touch drag end stops panning. A two-touch end keeps isDragging set but
                // re-anchors on the next drag.
                case 1:
                    isDragging = false;
                    break;
                case 2:
                    needReset = true;
                    break;
            }
        }

        public override void OnTouchStart(Gesture gesture)
        {
            // Only finger index 0 can start a pan, and only while movement is allowed and the
            // touch is not over an ignored layer.
            if (gesture.fingerIndex > 0)
            {
                return;
            }
            if (CantDrag())
            {
                return;
            }
            if (ShouldIgnoreMovement(gesture))
            {
                return;
            }
            StartDragging(gesture);
        }

        public override void OnTouchUp(Gesture gesture)
        {
            if (!EventSystem.enabled)
            {
                EventSystem.enabled = true;
            }
            OnDragEnd(gesture);
        }

        private bool ShouldIgnoreMovement(Gesture gesture)
        {
            // With no EventSystem or an empty layer mask, nothing can block panning, so the
            // raycast is skipped.
            if (EventSystem == null || camera.ignoreMovementOverLayers.value == 0)
            {
                return false;
            }
            var _eventData = new PointerEventData(EventSystem)
            {
                position = gesture.position
            };
            EventSystem.RaycastAll(_eventData, ignoreCameraMovementHitsCache);
            foreach (var _raycastHit in ignoreCameraMovementHitsCache)
            {
                // Layer mask test: a hit on layer 5 gives 1 << 5 = 32, which blocks panning only
                // if that bit is set in ignoreMovementOverLayers.
                if (_raycastHit.isValid && _raycastHit.gameObject != null && ((1 << _raycastHit.gameObject.layer) & camera.ignoreMovementOverLayers.value) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void StartDragging(Gesture gesture)
        {
            isDragging = true;
            var _ray = UnityEngine.Camera.main.ScreenPointToRay(gesture.position);
            float _dist;
            // If the ray misses the plane, isDragging is still set but the previous anchor is
            // kept.
            if (plane.Raycast(_ray, out _dist))
            {
                dragStartPosition = _ray.GetPoint(_dist) - camera.transform.position;
                dragStartPositionDelta = camera.PositionDelta;
            }
        }

        public override void OnPinch(float delta)
        {
            if (CantDrag() || Mathf.Abs(delta) < camera.cameraMove.pinchThreshold)
            {
                return;
            }
            camera.TryUpdateZoom(camera.CurrentZoomValue + delta * GetZoomCoefficient() * camera.cameraZoom.zoomMultiplier, InputOrigin.Manual);
        }

	    private float GetZoomCoefficient()
	    {
		    // At 400 dpi the dpi coefficient is 0.0025, so 1.79563 − 467.06 × 0.0025 = 0.62798 and
		    // the result is about 0.00157. Below roughly 275 dpi, the first factor floors at 0.1.
		    float zoomCoefficient = Mathf.Max(0.1f, 1.79563f - 467.06f * TouchHelper.GetDpiCoef ());
		    return zoomCoefficient * TouchHelper.GetDpiCoef ();
	    }

        public override void OnMouseWheel(float delta)
        {
            // Dividing by the dpi coefficient multiplies by dpi. At 400 dpi, a wheel delta of 1
            // reaches OnPinch as 400, which is what gets compared with pinchThreshold, and zooms
            // by about 0.628 × zoomMultiplier.
            OnPinch(delta/TouchHelper.GetDpiCoef());
        }

        public override void OnTwist(Gesture gesture)
        {
            // Twists below twistThreshold are ignored. This path does not check CantDrag.
            if (Mathf.Abs(gesture.twistAngle) < camera.cameraMove.twistThreshold)
            {
                return;
            }
            camera.RotateBy(gesture.twistAngle, InputOrigin.Manual);
        }
    }
}
