/*
 * Clears the equipment selection on entering, asking the manager to select the invalid id only
 * when something is selected, then finishes either way.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class DeselectEquipmentStep : TutorialStep
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        public override void OnEnter()
        {
            base.OnEnter();

            int selectedId = EquipmentManager.selectedEquipmentId;
            if (selectedId != EquipmentData.InvalidId)
            {
                // Passing InvalidId as the new selection is how deselection is requested.
                EquipmentManager.SelectEquipmentRequest(EquipmentData.InvalidId);
            }

            Finish();
        }
    }
}
