namespace View.Actors
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// Equipment decor actor.
	/// </summary>
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/Actors/Equipment Decor Actor")]
	public class EquipmentDecorActor : EquipmentActor
	{
	
	}
}
