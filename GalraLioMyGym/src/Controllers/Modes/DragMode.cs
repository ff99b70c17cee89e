/*
 * Defines an abstract base for input modes driven by EasyTouch gestures, pinch and wheel deltas,
 * UI-hover notices and editor updates. Every hook is an empty virtual method, so a subclass
 * overrides only the events it handles and calls FireDragModeComplete to raise Complete when its
 * work is done.
 */
using System;
using Galralio.Base.Utils;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Controllers.Modes
{
    public abstract class DragMode
    {
        public EventSystem EventSystem { get; set; }

        /// <summary>
        /// Starts with an empty delegate, so raising it needs no null check even when nobody has
        /// subscribed.
        /// </summary>
        public event Action Complete = ()=> {};

        public virtual void Start() {}
        public virtual void OnDrag(Gesture gesture) {}
        public virtual void OnTouchStart(Gesture gesture) {}
        public virtual void OnDragStart(Gesture gesture) {}

        protected void FireDragModeComplete()
        {
            Complete();
        }

        public virtual void OnDragEnd(Gesture gesture) {}
        public virtual void Abort() {}

        public virtual void OnTouchUp(Gesture gesture) {}
        public virtual void OnOverUiElement(Gesture gesture){}
        public virtual void OnUiTouchUp(Gesture gesture){}

        protected Vector3 PointOnPlane(Vector2 screenPosition)
        {
            return TouchUtils.HitPoint(screenPosition, LayerMask.GetMask("WorldFloor")).Value;
        }

        public virtual void OnPinch(float delta) {}
        public virtual void OnMouseWheel(float delta) {}
        public virtual void CleanUp() {}

        public virtual void OnTwist(Gesture gesture) {}

        public virtual void EditorUpdate() {}
    }
}
