using JetBrains.Annotations;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Actors {
	/// <summary>
	/// An event that is dispatched by an <see cref="EquipmentActor"/> when it is dragged.
	/// </summary>
	public class EquipmentActorDragEvent : UnityEvent<int, PointerEventData> {
	}

	/// <summary>
	/// Component that denotes an equipment prop object in the scene.
	/// </summary>
	[AddComponentMenu("Kingdom/View/Actors/Equipment Decor Actor")]
	[DisallowMultipleComponent]
	public class EquipmentDecorActor : EquipmentActor {
	}

	/// <summary>
	/// Interactable component bound to the equipment actor on the same object.
	/// </summary>
	public class EquipmentInteractable : CoreInteraction.InteractableObject<IEquipmentActor> {

		/// <summary>
		/// Runs the base start-up first, then binds View to the equipment actor on this same
		/// object; View stays null if that object has none.
		/// </summary>
		protected override void Start() {
			base.Start();

			View = GetComponent<IEquipmentActor>();
		}
		
	}
}
