#pragma warning disable 1591

using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.View.Actors;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Facades
{
	public class ExerciseSelectorClickInteractionEvent : IInteractionEvent<IEquipmentActor>
	{
		/// <summary>
		/// EventData has no setter, so it stays at its default unless a constructor assigns it, and
		/// none is declared here.
		/// </summary>
		public PointerEventData EventData { get; }

		public IEquipmentActor View { get; set; }

		public int Tier { get; set; }
	}
}
#pragma warning restore 1591
