/*
 * Tutorial step that listens for equipment selection events while active. It finishes when the
 * visitor in character can use some equipment in the manager for its quest. On each event the
 * whole equipment collection is checked, whichever equipment was selected or deselected.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;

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
            // As in FetchNeededEquipmentStep, the character's person info is cast to
            // PersonVisitor, so the object must belong to a visitor.
            var visitor = ((PersonVisitor)character.Value.GetComponent<ICharacterActor>().personInfo);
            foreach(var equipment in EquipmentManager.Equipments.Values)
            {
                // This is the same test as FetchNeededEquipmentStep.GetTargetEquip: the quest is
                // asked about the equipment's estate type with 1.
                if(visitor.visitorQuest.CanUseEquipment(equipment.estateType, 1))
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
