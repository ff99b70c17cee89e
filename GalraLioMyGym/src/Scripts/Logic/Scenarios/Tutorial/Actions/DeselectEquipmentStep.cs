/*
 * Tutorial step that clears any equipment selection, then finishes at once.
 */
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class DeselectEquipmentStep : TutorialStep
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            var selected = EquipmentManager.selectedEquipmentId;
            // The request is sent only when something is selected. Selecting InvalidId is the
            // request used to clear the selection.
            if(selected != EquipmentData.InvalidId)
            {
                EquipmentManager.SelectEquipmentRequest(EquipmentData.InvalidId);
            }
            Finish();
        }
    }
}
