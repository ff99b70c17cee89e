/*
 * Typed UnityEvent whose listeners receive an int identifier and the PointerEventData.
 */
namespace View.Actors
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class EquipmentActorDragEvent : UnityEvent<int, PointerEventData>
	{
	}
}
