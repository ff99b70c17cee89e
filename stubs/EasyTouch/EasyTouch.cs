// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): gestures as plain static events. There is no
// touch screen here; a driver (the player stand-in or a test) raises a gesture with
// EasyTouch.Raise, and it reaches the On_* subscribers while EasyTouch is enabled. The cameras
// EasyTouch picks with are kept in a list (AddCamera, RemoveCamera, GetCamera).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int fingerIndex;
        public int touchCount;
        public Vector2 startPosition;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float actionTime;
        public float deltaTime;
        public float deltaPinch;
        public float twistAngle;
        public GameObject pickedObject;
        public GameObject pickedUIElement;
        public bool isOverGui;
        public EasyTouch.EvtType type;

        /// <summary>True while the finger is on the screen (a touch that has not ended).</summary>
        public bool IsTouchDown()
        {
            return type != EasyTouch.EvtType.On_TouchUp && type != EasyTouch.EvtType.On_UIElementTouchUp
                && type != EasyTouch.EvtType.On_DragEnd && type != EasyTouch.EvtType.None;
        }

        /// <summary>The gesture's screen position as a world point on the canvas plane.</summary>
        public Vector3 ToWorldPointOnCanvas(Canvas canvas, Camera camera)
        {
            if (canvas == null || camera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return new Vector3(position.x, position.y, 0f);
            float distance = canvas.renderMode == RenderMode.ScreenSpaceCamera
                ? canvas.planeDistance
                : Vector3.Dot(canvas.transform.position - camera.transform.position, camera.transform.forward);
            return camera.ScreenToWorldPoint(new Vector3(position.x, position.y, distance));
        }
    }

    public class EasyTouch
    {
        public enum EvtType
        {
            None, On_TouchStart, On_TouchDown, On_TouchUp, On_SimpleTap, On_DoubleTap, On_LongTapStart, On_LongTap,
            On_LongTapEnd, On_DragStart, On_Drag, On_DragEnd, On_SwipeStart, On_Swipe, On_SwipeEnd, On_TouchStart2Fingers,
            On_TouchDown2Fingers, On_TouchUp2Fingers, On_SimpleTap2Fingers, On_DoubleTap2Fingers, On_LongTapStart2Fingers,
            On_LongTap2Fingers, On_LongTapEnd2Fingers, On_Twist, On_TwistEnd, On_Pinch, On_PinchIn, On_PinchOut, On_PinchEnd,
            On_DragStart2Fingers, On_Drag2Fingers, On_DragEnd2Fingers, On_SwipeStart2Fingers, On_Swipe2Fingers,
            On_SwipeEnd2Fingers, On_EasyTouchIsReady, On_Cancel, On_Cancel2Fingers, On_OverUIElement, On_UIElementTouchUp
        }

        public delegate void GestureHandler(Gesture gesture);

        public static event GestureHandler On_TouchStart;
        public static event GestureHandler On_TouchUp;
        public static event GestureHandler On_SimpleTap;
        public static event GestureHandler On_LongTapStart;
        public static event GestureHandler On_DragStart;
        public static event GestureHandler On_Drag;
        public static event GestureHandler On_DragEnd;
        public static event GestureHandler On_PinchIn;
        public static event GestureHandler On_PinchOut;
        public static event GestureHandler On_Twist;
        public static event GestureHandler On_OverUIElement;
        public static event GestureHandler On_UIElementTouchUp;

        /// <summary>
        /// The cameras are only stored, and nothing here picks objects through them, so
        /// pickedObject, pickedUIElement and isOverGui keep whatever the driver set, while
        /// EasyTouch raycasts through its cameras to fill these fields.
        /// </summary>
        static readonly List<Camera> cameras = new List<Camera>();
        static readonly List<bool> guiCameras = new List<bool>();
        static bool enabled = true;

        public static bool GetEnabled() { return enabled; }
        public static void SetEnabled(bool enable) { enabled = enable; }

        public static void AddCamera(Camera cam, bool guiCam = false)
        {
            if (cam == null || cameras.Contains(cam)) return;
            cameras.Add(cam);
            guiCameras.Add(guiCam);
        }

        public static void RemoveCamera(Camera cam)
        {
            int i = cameras.IndexOf(cam);
            if (i < 0) return;
            cameras.RemoveAt(i);
            guiCameras.RemoveAt(i);
        }

        public static Camera GetCamera(int index = 0)
        {
            return index >= 0 && index < cameras.Count ? cameras[index] : null;
        }

        /// <summary>Delivers a gesture of the given type to its subscribers (nothing while disabled).</summary>
        public static void Raise(EvtType type, Gesture gesture)
        {
            if (!enabled) return;
            gesture.type = type;
            GestureHandler handler = null;
            // Only twelve gesture types have events here, so raising any other type, such as
            // On_Swipe, On_DoubleTap or On_Pinch, reaches no subscriber, unlike EasyTouch, which
            // has events for all of them.
            switch (type)
            {
                case EvtType.On_TouchStart: handler = On_TouchStart; break;
                case EvtType.On_TouchUp: handler = On_TouchUp; break;
                case EvtType.On_SimpleTap: handler = On_SimpleTap; break;
                case EvtType.On_LongTapStart: handler = On_LongTapStart; break;
                case EvtType.On_DragStart: handler = On_DragStart; break;
                case EvtType.On_Drag: handler = On_Drag; break;
                case EvtType.On_DragEnd: handler = On_DragEnd; break;
                case EvtType.On_PinchIn: handler = On_PinchIn; break;
                case EvtType.On_PinchOut: handler = On_PinchOut; break;
                case EvtType.On_Twist: handler = On_Twist; break;
                case EvtType.On_OverUIElement: handler = On_OverUIElement; break;
                case EvtType.On_UIElementTouchUp: handler = On_UIElementTouchUp; break;
            }
            if (handler != null) handler(gesture);
        }
    }
}
