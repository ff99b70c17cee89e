/*
 * Tutorial step that marks the current tutorial complete and turns equipment editing back on,
 * which SpawnVisitorStep turns off. It does not call Finish.
 */
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class CompleteTutorialStep : TutorialStep
    {
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        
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
