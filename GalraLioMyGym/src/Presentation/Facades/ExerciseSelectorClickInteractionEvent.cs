#pragma warning disable 1591

using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.View.Actors;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Facades
{
	public class ExerciseSelectorClickInteractionEvent : IInteractionEvent<IEquipmentActor>
	{
		/// <summary>
		/// EventData is assigned by the creator of the event, like the other properties.
		/// </summary>
		public PointerEventData EventData { get; set; }

		public IEquipmentActor View { get; set; }

		public int Tier { get; set; }
	}
}
#pragma warning restore 1591
