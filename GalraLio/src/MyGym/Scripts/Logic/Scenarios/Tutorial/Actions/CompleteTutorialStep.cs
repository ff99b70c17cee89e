/*
 * Marks the current tutorial complete and turns equipment editing back on. OnEnter never calls
 * Finish, so the action stays active after entering.
 */
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions {

    public class CompleteTutorialStep : TutorialStep
    {
        public CompleteTutorialStep() { }

        [Inject]
        public LogicTutorial LogicTutorial{ get; set; }
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            LogicTutorial.CompleteCurrentTutorial();
            EquipmentManager.canEditEquip = true;
        }

    }
}
