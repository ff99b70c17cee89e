/*
 * Lets a UI element be dragged by moving a separate objectToDrag under the pointer. The object is
 * shown when the drag begins, follows the pointer, and is hidden when the drag ends. Optional
 * callbacks run at the start and end of the drag. If objectToDrag is missing, each step only logs
 * an error.
 */
namespace GalraLio.MyGym.View.UI.Juice {
    using UnityEngine;
    using UnityEngine.EventSystems;
    using System;

    public class JuiceOrderDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
        public Action OnDragBeginCallback;
        public Action OnDragEndCallback;
        [HideInInspector]public GameObject objectToDrag;

        private Vector3 startPosition;

        private void Start() {

        }
        
        public void OnBeginDrag(PointerEventData eventData) {
            startPosition = transform.position;

            if (OnDragBeginCallback != null) {
                OnDragBeginCallback();
            }

            if(objectToDrag != null) {
                objectToDrag.SetActive(true);
            } else {
                Debug.LogError("objectToDrag == NULL");
            }
        }
        
        public void OnDrag(PointerEventData eventData) {
            Vector2 currentLocalPositionInRect;
            // Converts the pointer's screen position, through the overhead UI camera, into the
            // parent RectTransform's local space. That point becomes the dragged object's local
            // position, so it lines up with the pointer only when objectToDrag sits in that same
            // space.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, eventData.position, CameraHelpers.OverheadUICam.cam, out currentLocalPositionInRect);

            if (objectToDrag != null) {
                objectToDrag.transform.localPosition = currentLocalPositionInRect;
            } else {
                Debug.LogError("objectToDrag == NULL");
            }
        }
        
        public void OnEndDrag(PointerEventData eventData) {
            // Puts this element back at the position saved in OnBeginDrag.
            transform.position = startPosition;

            if (OnDragEndCallback != null) {
                OnDragEndCallback();
            }

            if (objectToDrag != null) {
                objectToDrag.SetActive(false);
            } else {
                Debug.LogError("objectToDrag == NULL");
            }
        }
    }
}
