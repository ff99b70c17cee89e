/*
 * Turns Unity pointer clicks on a strange View into ClickInteractionEvent objects that carry the
 * click data and this component's View, and sends them to the injected interaction hub. Pointer
 * down and up are received but do nothing.
 */
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.CoreInteraction
{
    public class InteractableObject<TView> : strange.extensions.mediation.impl.View, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Inject]
        public IInteractionHubReceiver InteractionHub { get; set; }

        /// <summary>
        /// Virtual so subclasses can supply the view object sent with each click.
        /// </summary>
        public virtual TView View { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            InteractionHub.ReceiveEvent(new ClickInteractionEvent<TView>()
            {
                EventData = eventData,
                View = View
            });
        }

        #region IPointerDownHandler implementation

        public void OnPointerDown(PointerEventData eventData)
        {

        }

        #endregion
        #region IPointerUpHandler implementation
        public void OnPointerUp(PointerEventData eventData)
        {

        }
        #endregion
    }
}
