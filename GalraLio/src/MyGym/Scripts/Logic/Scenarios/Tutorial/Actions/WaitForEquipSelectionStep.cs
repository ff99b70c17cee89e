/*
 * On any equipment selection event, checks whether the visitor behind the character variable can
 * use some piece of the gym's equipment, and finishes if so. The check goes over every piece in
 * the manager, not only the selected one, and ignores the selected flag. The handler is attached
 * and detached through the base enter and exit.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForEquipSelectionStep : TutorialStep
    {
        public FsmGameObject character;
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        protected override void Subscribe()
        {
            EquipmentSelectionEvent.Event += OnSelectionEvent;
        }

        private void OnSelectionEvent(Equipment selectedEquipment, bool selected)
        {
            // The cast requires the character's personInfo to be a PersonVisitor.
            PersonVisitor personVisitor = (PersonVisitor) character.Value.GetComponent<ICharacterActor>().personInfo;
            foreach (Equipment equipment in EquipmentManager.equipment.Values)
            {
                if (personVisitor.visitorQuest.CanUseEquipment(equipment.estateType))
                {
                    Finish();
                }
            }
        }

        protected override void Unsubscribe()
        {
            EquipmentSelectionEvent.Event -= OnSelectionEvent;
        }
    }
}
