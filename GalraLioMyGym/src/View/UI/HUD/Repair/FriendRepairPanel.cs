/*
 * Shows the friend repair panel when equipment with an open help request is selected outside main
 * mode, and hides it on any deselection. The first time a piece of equipment is selected it gets a
 * random starting percent. The view model then raises that percent through repair steps, and on
 * deselection the current value is written back. Selecting the same equipment again resumes from
 * where it stopped.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json.Bson;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;


namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class FriendRepairPanel : HudPanel<FriendRepairPanelViewModel>
    {
        [Inject] public EquipmentSelected EquipmentSelected { get; set; }
        
        [Inject] public EquipmentDeselected EquipmentDeselected { get; set; }
        
        [Inject] public Logic.Core.Game Game { get; set; }
        
        /// <summary>
        /// Keyed by actor instance; entries are only added or overwritten here, never removed.
        /// </summary>
        private IDictionary<IEquipmentActor, int> percents = new Dictionary<IEquipmentActor, int>();
        private System.Random random = new System.Random();
        
        protected override void Start()
        {
            base.Start();
            EquipmentDeselected.AddListener(OnEquipDeselected);
            EquipmentSelected.AddListener(OnEquipSelected);
        }

        private void OnEquipSelected(IEquipmentActor equipmentActor)
        {
            if (equipmentActor.equipmentInfo.state == EquipmentState.BrokenHelpRequested && !Game.IsInMainMode)
            {
                if (!percents.ContainsKey(equipmentActor))
                {
                    // The upper bound of Next is exclusive, so the start value is 25 to 44.
                    percents[equipmentActor] = random.Next(25, 45);
                }
                
                ViewModel.Percents = percents[equipmentActor];
                ViewModel.EquipId = equipmentActor.id;
                Show();
            }
        }

        private void OnEquipDeselected(IEquipmentActor equipmentActor)
        {
            // Hide runs before the null checks, so the panel closes even when no actor or view
            // model is available.
            Hide();
            if (equipmentActor == null || ViewModel == null) return;
            // Only the equipment the panel is showing gets its progress saved; otherwise another
            // actor's entry would take this panel's percent.
            if (ViewModel.EquipId == equipmentActor.id)
            {
                percents[equipmentActor] = ViewModel.Percents;
            }
        }
    }
}
