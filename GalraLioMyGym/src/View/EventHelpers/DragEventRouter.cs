/*
 * Forwards each drag event the EventSystem sends to this object into a UnityEvent that other code
 * can subscribe to. The event is created lazily on the first read of dragHandler, and drags
 * arriving before then are dropped.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.EventHelpers
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/Event Helpers/Drag event Router")]
	public class DragEventRouter : MonoBehaviour, IDragHandler
	{
		#region Inspector variables

		public class PointerEventDataEvent : UnityEvent<PointerEventData>
		{
		}

		private PointerEventDataEvent _dragHandler;

		public UnityEvent<PointerEventData> dragHandler {
			get {
				if (_dragHandler == null) _dragHandler = new PointerEventDataEvent();
				return _dragHandler;
			}
		}

		#endregion

        #region Interface implementations

		void IDragHandler.OnDrag(PointerEventData eventData)
		{
            // _dragHandler stays null until dragHandler is first read, so a router nobody has
            // subscribed to allocates nothing and ignores drags.
            if (_dragHandler != null) { _dragHandler.Invoke(eventData); }
		}


        #endregion
	}

}
