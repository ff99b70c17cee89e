/*
 * Opens the repair panel when broken equipment is selected in the main game mode, and closes it
 * whenever any equipment is deselected.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Core.SocialAPI.Networks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD.Elements;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class RepairPanel : HudPanel<RepairPanelViewModel>
    {
        [Inject]
        public EquipmentSelected EquipmentSelected { get; set; }  
        [Inject]
        public EquipmentDeselected EquipmentDeselected { get; set; }

        #region Public Functions

        protected override void Start()
        {
            base.Start();
            // The listeners are attached after base.Start, so the injected signals are in place
            // before they are used.
            EquipmentDeselected.AddListener(OnEquipDeselected);
            EquipmentSelected.AddListener(OnEquipSelected);
        }

        #endregion
        #region Private Functions
        private void OnEquipSelected(IEquipmentActor equipmentActor)
        {
            var state = equipmentActor.equipmentInfo.state;
            // Both broken states open the panel, so the view model can show the already-requested
            // label for the second one.
            if (state == EquipmentState.Broken || state == EquipmentState.BrokenHelpRequested)
            {
                if (PersistentCore.gameMode == Logic.Core.GameMode.MainGame)
                {
                    // Init runs before Show, so the bound values are set when the panel becomes
                    // visible.
                    ViewModel.Init(equipmentActor);
                    Show();
                }
            }
        }

        private void OnEquipDeselected(IEquipmentActor equipmentActor)
        {
            // This hides the panel whichever equipment was deselected.
            Hide();
        }

        #endregion
    }
}
