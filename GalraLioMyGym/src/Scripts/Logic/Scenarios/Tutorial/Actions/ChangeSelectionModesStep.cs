/*
 * Passes three FSM-configured switches to the injected person and equipment managers and finishes
 * on enter. The tutorial uses them to lock or unlock selecting persons, selecting equipment and
 * editing equipment.
 */
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using HutongGames.PlayMaker;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	/// <summary>
	/// Настроить возможности выделения персонажей/оборудования, а так же возможность менять оборудование.
	/// </summary>
	public class ChangeSelectionModesStep : TutorialStep
	{
		public FsmBool CanSelectPersons;

		public FsmBool CanSelectEquips;

		public FsmBool CanEditEquips;

		[Inject]
		public IPersonManager PersonManager { get; set; }

		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }

		public override void OnEnter()
		{
			base.OnEnter();
			this.PersonManager.SetCharactersSelectionMode(this.CanSelectPersons.Value);
			this.EquipmentManager.SetEquipmentSelectionMode(this.CanSelectEquips.Value);
			// The two selection modes go through manager methods, but editing is set as a plain
			// field.
			this.EquipmentManager.canEditEquip = this.CanEditEquips.Value;
			base.Finish();
		}
	}
}
