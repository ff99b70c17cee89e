/*
 * Routes EasyTouch gestures to whichever DragMode is current, and swaps modes when a touch lands
 * on a draggable UI element. Whenever a mode raises Complete, a fresh CameraDragMode replaces it.
 * Start subscribes the handlers and OnDestroy removes the same set. The handlers use Drag without
 * null checks, so a mode must exist before any event arrives. Simple taps go first to ITappable
 * components, and only taps none of them consumes are dispatched as UserTappedOnScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Controllers.Modes;
using HedgehogTeam.EasyTouch;
using strange.extensions.injector.api;
using Galralio.Base.Utils;
using Galralio.FairyChef.Controllers.Modes;
using Galralio.FairyChef.Views.UI;
using GalraLio.Shared.Views.UI;
using GalraLio.Utils;
using UnityEngine;
using TouchUtils = Galralio.Base.Utils.TouchUtils;

namespace GalraLio.MyGym.View.Inputs
{
    public class DragController : strange.extensions.mediation.impl.View
    {
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public UserTouchedScreen UserTouchedScreen { get; set; }
        [Inject] public UserTappedOnScreen UserTappedOnScreen { get; set; }
        private DragMode drag;

        private DragMode Drag
        {
            get { return drag; }
            set { drag = value; }
        }
        
        /// <summary>
        /// Only simple taps check this flag; touches, drags, pinches and twists still reach the
        /// current mode while it is set.
        /// </summary>
        private bool isBlocked;

        /// <summary>
        /// Looked up once in Start and handed to every mode that StartDragMode starts.
        /// </summary>
        private UnityEngine.EventSystems.EventSystem eventSystem;
        
        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();
            
            eventSystem = UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
            
            // Runs before the subscriptions below, so the first gesture already finds a
            // CameraDragMode in Drag.
            ResetDragMode();

            EasyTouch.On_DragEnd += OnDragEnd;
            EasyTouch.On_Drag += OnDrag;
            EasyTouch.On_DragStart += OnDragStart;
            EasyTouch.On_LongTapStart += OnLongTapStart;
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchUp += OnTouchUp;
            EasyTouch.On_SimpleTap += OnSimpleTap;
            EasyTouch.On_OverUIElement += OnOverUiElement;
            EasyTouch.On_UIElementTouchUp += OnUiElementTouchUp;
            EasyTouch.On_PinchIn += OnPinchIn;
            EasyTouch.On_PinchOut += OnPinchOut;
            EasyTouch.On_Twist += OnOnTwist;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EasyTouch.On_DragEnd -= OnDragEnd;
            EasyTouch.On_Drag -= OnDrag;
            EasyTouch.On_DragStart -= OnDragStart;
            EasyTouch.On_LongTapStart -= OnLongTapStart;
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_TouchUp -= OnTouchUp;
            EasyTouch.On_SimpleTap -= OnSimpleTap;
            EasyTouch.On_OverUIElement -= OnOverUiElement;
            EasyTouch.On_UIElementTouchUp -= OnUiElementTouchUp;
            EasyTouch.On_PinchIn -= OnPinchIn;
            EasyTouch.On_PinchOut -= OnPinchOut;
            EasyTouch.On_Twist -= OnOnTwist;
        }

        private void OnOnTwist(Gesture gesture)
        {
            Drag.OnTwist(gesture);
        }

        public void BlockAllTaps()
        {
            isBlocked = true;
        }

        public void AllowAllTaps()
        {
            isBlocked = false;
        }

        private void OnSimpleTap(Gesture gesture)
        {
            if (isBlocked)
            {
                return;
            }
            if (!ProcessTappables(gesture))
            {
                UserTappedOnScreen.Dispatch(gesture);
            }
        }

        /// <summary>
        /// Returns true when a tappable consumed the tap, which in this code is when its OnTap
        /// returns false. The UI component directly under the point is tried first. If it does not
        /// consume the tap, the search falls back to all tappables found through the parent chain.
        /// </summary>
        private static bool ProcessTappables(Gesture gesture)
        {
            var singleTouched = TouchUtils.GetComponentInUi<ITappable>(gesture.position);
            if (singleTouched != null && !singleTouched.OnTap())
            {
                return true;
            }

            List<ITappable> touchedTappables = TouchUtils.GetTouchedComponentsInParent<ITappable>(gesture.position);
            if (!touchedTappables.Any())
            {
                return false;
            }

            // Sorted by TapPriority, highest first; only tappables on the same GameObject as the
            // highest-priority one get OnTap. For example, with A (5, on X), B (3, on Y) and C (1,
            // on X), A and then C are called and B never is.
            List<ITappable> prioritizedTappables =
                touchedTappables.OrderByDescending(t => t.TapPriority).ToList();

            // Every ITappable found here must be a MonoBehaviour, or this cast throws.
            GameObject topmostGo = ((MonoBehaviour)prioritizedTappables.First()).gameObject;
            IEnumerable<ITappable> topmostTappables = prioritizedTappables.Where(tappable => ((MonoBehaviour)tappable).gameObject == topmostGo);

            foreach (var topmostTappable in topmostTappables)
            {
                bool wasHandled = topmostTappable.OnTap();
                // The first tappable on that object that consumes the tap stops the loop, so the
                // later ones are not called.
                if (!wasHandled) return true;
            }

            return false;
        }

        private void OnPinchIn(Gesture gesture)
        {
            // Both pinch directions share the mode's single OnPinch entry point; the sign flip
            // here is all that tells pinch-in from pinch-out.
            Drag.OnPinch(-gesture.deltaPinch);
        }

        private void OnPinchOut(Gesture gesture)
        {
            Drag.OnPinch(gesture.deltaPinch);
        }

        private void OnUiElementTouchUp(Gesture gesture)
        {
            Drag.OnUiTouchUp(gesture);
        }

        private void OnOverUiElement(Gesture gesture)
        {
            // Looks only on the picked element itself, whereas OnTouchStart also searches its
            // parents.
            var draggableUiElement = gesture.pickedUIElement.GetComponent<IUiDraggable>();
            if (gesture.IsTouchDown() && draggableUiElement != null)
            {
                // The running mode is aborted before StartDragMode cleans it up and replaces it.
                Drag.Abort();
                Debug.Log("dragging ui!");
                StartDragMode(new DraggingUiElementMode(draggableUiElement, gesture));
            }
            else
            {
                Drag.OnOverUiElement(gesture);
            }
        }

        private void OnForceDragMode(DragMode dragMode)
        {
            Drag.Abort();
            StartDragMode(dragMode);
        }

        private T StartMode<T>() where T : DragMode, new()
        {
            var result = new T();
            StartDragMode(result);
            return result;
        }

        /// <summary>
        /// Order matters: the old mode is cleaned up first, and the new one is injected and given
        /// the EventSystem before its Start runs, so Start can use both. Complete is hooked last so
        /// that finishing returns control to ResetDragMode.
        /// </summary>
        private void StartDragMode(DragMode dragMode)
        {
            Drag?.CleanUp();
            Drag = dragMode;
            Binder.injector.Inject(Drag, false);
            Drag.EventSystem = eventSystem;
            Drag.Start();
            Drag.Complete += ResetDragMode;
        }

        private void OnTouchStart(Gesture gesture)
        {
            // The null-conditional makes a touch that hits no UI element yield null, which leads
            // to the else branch.
            var draggableUiElement = gesture.pickedUIElement?.GetComponentInParent<IUiDraggable>();

            // While several fingers are down, only finger index 0 is handled. A second finger's
            // touch start neither starts a UI drag nor reaches the mode.
            if (gesture.touchCount > 1 && gesture.fingerIndex > 0)
            {
                return;
            }

            if (gesture.IsTouchDown() && draggableUiElement != null)
            {
                Drag.Abort();
                StartDragMode(new DraggingUiElementMode(draggableUiElement, gesture));
            }
            else
            {
                // UserTouchedScreen fires only for touches that do not begin a UI element drag.
                UserTouchedScreen.Dispatch(gesture);
                Drag.OnTouchStart(gesture);
            }
        }

        private void OnTouchUp(Gesture gesture)
        {
            Drag.OnTouchUp(gesture);
        }

        /// <summary>
        /// Detaches from the finished mode's Complete so it cannot trigger another reset.
        /// StartDragMode then cleans it up and installs a new CameraDragMode. On the first call
        /// Drag is still null, so only the new mode is created.
        /// </summary>
        private void ResetDragMode()
        {
            if (Drag != null)
            {
                Drag.Complete -= ResetDragMode;
            }
            StartMode<CameraDragMode>();
        }

        private void OnDragEnd(Gesture gesture)
        {
            Drag.OnDragEnd(gesture);
        }

        private void OnLongTapStart(Gesture gesture)
        {
        }

        private void OnDragStart(Gesture gesture)
        {
            Drag.OnDragStart(gesture);
        }

        private void OnDrag(Gesture gesture)
        {
            Drag.OnDrag(gesture);
        }
    }

    /// <summary>
    /// Dispatched from OnTouchStart with the raw gesture when the touch does not start a UI drag.
    /// </summary>
    public class UserTouchedScreen : strange.extensions.signal.impl.Signal<Gesture>
    {
    }

    /// <summary>
    /// Dispatched from OnSimpleTap when taps are not blocked and no tappable consumed the tap.
    /// </summary>
    public class UserTappedOnScreen : strange.extensions.signal.impl.Signal<Gesture>
    {
    }
}
