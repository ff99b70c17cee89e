namespace View.Actors.Events
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// Actor click events handler.
	/// </summary>
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/Actors/Events/Fruit Tree Actor Events Handler")]
	public class FruitTreeActorEvents : MonoBehaviour, IFruitTreeActorEvents, IEventSystemHandler
	{
	}
}
