/*
 * Tutorial step that finds equipment the visitor in character can use for its quest. It writes
 * that equipment's actor GameObject into the FSM variable equip, so later steps can target it.
 * GetTargetEquip picks the equipment, and OnEnter resolves its actor through the presenter and
 * finishes at once.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchNeededEquipmentStep : TutorialStep
    {
        public FsmGameObject character;
        public FsmGameObject equip;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            var eq = GetTargetEquip();
            
            // With no equipment that the visitor can use, the step finishes without a target.
            if (eq == null)
            {
                Finish();
                return;
            }

            // Presenter is assigned in base.OnEnter, so this lookup depends on the base call
            // having run first.
            equip.Value = Presenter.equipmentInteractionProvider.GetEquipmentActor(eq.id).gameObject;
            
            Finish();
        }

        private Equipment GetTargetEquip()
        {
            // The character's person info is cast to PersonVisitor, so the object in character
            // must belong to a visitor.
            var visitor = ((PersonVisitor)character.Value.GetComponent<ICharacterActor>().personInfo);
            foreach(var equipment in EquipmentManager.Equipments.Values)
            {
                // The first equipment, in the manager's enumeration order, whose estate type the
                // quest accepts when asked with 1 is returned.
                if(visitor.visitorQuest.CanUseEquipment(equipment.estateType, 1))
                {
                    return equipment;
                }
            }

            return null;
        }
    }
}
