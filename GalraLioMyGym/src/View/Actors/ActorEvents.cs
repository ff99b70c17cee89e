/*
 * Declares UnityEvent types that carry an actor identifier with pointer data for click, press and
 * release.
 */
namespace GalraLio.MyGym.View.Actors
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class ActorPointerClickEvent<IDType> : UnityEvent<IDType, PointerEventData> { }
    public class ActorPointerDownEvent<IDType> : UnityEvent<IDType, PointerEventData> { }
    public class ActorPointerUpEvent<IDType> : UnityEvent<IDType, PointerEventData> { }
}
