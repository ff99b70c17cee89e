/*
 * Applies three FSM flags on entering: whether characters can be selected, whether equipment can
 * be selected and whether equipment can be edited, then finishes. The first two go through the
 * managers' setter methods; the edit flag is written directly to the field.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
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

            PersonManager.SetCharactersSelectionMode(CanSelectPersons.Value);
            EquipmentManager.SetEquipmentSelectionMode(CanSelectEquips.Value);
            EquipmentManager.canEditEquip = CanEditEquips.Value;
            Finish();
        }
    }
}
