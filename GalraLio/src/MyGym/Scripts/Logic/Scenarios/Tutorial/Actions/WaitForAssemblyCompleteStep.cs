/*
 * Waits until a piece of equipment whose estate type id equals Id finishes assembly, then sends
 * FinishEvent to the FSM. The handler is attached and detached by the base enter and exit, so it
 * reacts only while the state is active.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Events;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class WaitForAssemblyCompleteStep : TutorialStep
    {
        public FsmEvent FinishEvent;
        public FsmInt Id;

        protected override void Subscribe()
        {
            EquipmentAssemblyCompleteEvent.Event += OnEquipmentAssemblyComplete;
        }

        private void OnEquipmentAssemblyComplete(Equipment equipment, bool b)
        {
            // Assemblies of other estate types are ignored.
            if (equipment.estateType.id == Id.Value)
            {
                Fsm.Event(FinishEvent);
            }
        }

        protected override void Unsubscribe()
        {
            EquipmentAssemblyCompleteEvent.Event -= OnEquipmentAssemblyComplete;
        }
    }
}
