/*
 * Re-raises the EventSystem's pointer click, down and up callbacks as plain C# events, and exposes
 * the host GameObject through IPointerEventsRouter so listeners can work against that interface.
 * Each handler uses a null-conditional invoke, so an event with no subscribers is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.EventHelpers
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Event Helpers/Pointer Events Router")]
    public class PointerEventsRouter : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEventsRouter
	{
        public event Action<PointerEventData> onPointerClick;
        public event Action<PointerEventData> onPointerDown;
        public event Action<PointerEventData> onPointerUp;

		/// <summary>
		/// This explicit interface member returns the component's own gameObject to callers that
		/// hold the interface.
		/// </summary>
		GameObject IPointerEventsRouter.gameObject => gameObject;

		#region Interface implementations

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
            onPointerClick?.Invoke(eventData);
		}

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
            onPointerDown?.Invoke(eventData);
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
            onPointerUp?.Invoke(eventData);
		}

		#endregion
	}

}
