namespace View.Actors
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// Equipment workstations actor.
	/// </summary>
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/Actors/Equipment Workstation Actor")]
	public class EquipmentWorkstationActor : EquipmentActor
	{
	
	}
}
