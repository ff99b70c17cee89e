/*
 * Shows the owner's repair panel when broken equipment, with or without a help request, is
 * selected in main mode. Before showing, it fills the view model from the selected actor. Any
 * deselection hides it.
 */
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Social;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Menu.Mailbox;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class RepairPanel : HudPanel<RepairPanelViewModel>
    {
        [Inject] public Core.Strange.Signals.EquipmentSelected EquipmentSelected { get; set; }

        [Inject] public Core.Strange.Signals.EquipmentDeselected EquipmentDeselected { get; set; }

        [Inject] public Logic.Core.Game Game { get; set; }

        protected override void Start()
        {
            base.Start();
            EquipmentDeselected.AddListener(OnEquipDeselected);
            EquipmentSelected.AddListener(OnEquipSelected);
        }

        private void OnEquipSelected(IEquipmentActor equipmentActor)
        {
            var state = equipmentActor.equipmentInfo.state;
            if ((state == EquipmentState.Broken 
                 || state == EquipmentState.BrokenHelpRequested)
                 && Game.IsInMainMode)
            {
                ViewModel.Init(equipmentActor);
                Show();
            }
        }

        private void OnEquipDeselected(IEquipmentActor equipmentActor)
        {
            // Hides on every deselection, whichever equipment was deselected.
            Hide();
        }
    }
}
