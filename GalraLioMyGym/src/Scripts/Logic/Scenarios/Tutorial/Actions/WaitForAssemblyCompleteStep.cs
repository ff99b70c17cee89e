/*
 * Waits for equipment assembly to finish and sends FinishEvent to the FSM when the assembled
 * item's estate type id equals Id.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// [PlayMaker actions]
    /// </summary>
    public class WaitForAssemblyCompleteStep : TutorialStep
    {
        public FsmEvent FinishEvent;

        public FsmInt Id;
        
        protected override void Subscribe()
        {
            // This is a static event, so Unsubscribe must remove the handler, or it keeps firing
            // after the step ends.
            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event += OnEquipmentAssemblyComplete;
        }

        private void OnEquipmentAssemblyComplete(Equipment equipment, bool b)
        {
            // Other equipment and the bool argument are ignored, and the step keeps waiting.
            if (equipment.estateType.id == Id.Value)
            {
                Fsm.Event(FinishEvent);
            }
            
        }

        protected override void Unsubscribe()
        {
            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event -= OnEquipmentAssemblyComplete;
        }
    }
}
