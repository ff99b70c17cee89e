/*
 * Typed UnityEvent whose listeners receive an identifier of type IDType and the PointerEventData.
 */
namespace View.Actors
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class ActorPointerDownEvent<IDType> : UnityEvent<IDType, PointerEventData>
	{
	}
}
