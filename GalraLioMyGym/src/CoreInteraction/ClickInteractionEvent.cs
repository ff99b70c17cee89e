/*
 * Pairs a Unity pointer event with the view it happened on, for the interaction hub.
 */
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.CoreInteraction
{
    public class ClickInteractionEvent<TView> : IInteractionEvent<TView>
    {
        public PointerEventData EventData { get; set; }
        public TView View { get; set; }
    }
}
