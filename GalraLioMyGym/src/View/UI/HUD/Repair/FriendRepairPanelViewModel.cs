/*
 * View model for the friend repair panel. The bound RepairStep action dispatches RepairStepSignal
 * with EquipId, and Init subscribes RepairStepImpl to that same signal. RepairStepImpl ignores
 * other ids and raises Percents by a random step, capped at 100. Once it reaches 100, it asks
 * EquipmentManager.ProvideHelp on behalf of the gym owner's profile. On success it dispatches
 * FixHelpProvided and hides the panel. FriendRepairPanel sets Percents and EquipId before showing.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Estate.Facade;
using UnityWeld.Binding;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.HUD.Elements;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    [Binding]
    public class FriendRepairPanelViewModel : HudPanelViewModel, INotifyPropertyChanged
    {
        private IEquipmentManager equipmentManager;
        private FixHelpProvided fixHelpProvided;
        private GymOwner gymOwner;
        private RepairStepSignal repairStepSignal;
        /// <summary>
        /// Kept between 0 and 100 by RepairStepImpl; the start value comes from FriendRepairPanel.
        /// </summary>
        private int percents;
        private int equipId;

        public event PropertyChangedEventHandler PropertyChanged;

        [Inject] public IEquipmentManager EquipmentManager
        {
            get { return equipmentManager; }
            set
            {
                if (object.Equals(equipmentManager, value)) return;
                equipmentManager = value;
                OnPropertyChanged("EquipmentManager");
            }
        }
        
        [Inject] public FixHelpProvided FixHelpProvided
        {
            get { return fixHelpProvided; }
            set
            {
                if (object.Equals(fixHelpProvided, value)) return;
                fixHelpProvided = value;
                OnPropertyChanged("FixHelpProvided");
            }
        }
        
        [Inject] public GymOwner GymOwner
        {
            get { return gymOwner; }
            set
            {
                if (object.Equals(gymOwner, value)) return;
                gymOwner = value;
                OnPropertyChanged("GymOwner");
            }
        }

        [Inject] public RepairStepSignal RepairStepSignal
        {
            get { return repairStepSignal; }
            set
            {
                if (object.Equals(repairStepSignal, value)) return;
                repairStepSignal = value;
                OnPropertyChanged("RepairStepSignal");
            }
        }

        [Binding]
        public string PercentsText => string.Format("{0}%", Percents);
        
        [Binding]
        public float Progress => Percents / 100f;

        public int Percents
        {
            get { return percents; }
            // PercentsText and Progress are computed from this value, so their change notices are
            // raised here too; an equal value raises nothing.
            set
            {
                if (percents == value) return;
                percents = value;
                OnPropertyChanged("PercentsText");
                OnPropertyChanged("Progress");
                OnPropertyChanged("Percents");
            }
        }

        public int EquipId
        {
            get { return equipId; }
            set
            {
                if (equipId == value) return;
                equipId = value;
                OnPropertyChanged("EquipId");
            }
        }

        
        
        [Binding]
        public void RepairStep()
        {
            // The step goes through the signal, so it reaches RepairStepImpl only after Init has
            // subscribed it.
            RepairStepSignal.Dispatch(EquipId);
        }

        [PostConstruct]
        public void Init()
        {
            RepairStepSignal.AddListener(RepairStepImpl);
        }

        /// <summary>
        /// async void: the panel does not wait for this, and further steps can arrive while
        /// ProvideHelp is pending.
        /// </summary>
        private async void RepairStepImpl(int id)
        {
            // Steps for any other equipment id are ignored.
            if (id != EquipId) return;
            // Random.value lies in 0 to 1 inclusive, so each step adds 5 to 15. For example, 92
            // with value 0.37 gives 92 + 3 + 5 = 100, and 97 with 0.9 gives 111, which is capped
            // at 100.
            Percents = Math.Min(100,Percents + (int)(UnityEngine.Random.value * 10) + 5);
            // After the cap, this holds only when Percents is exactly 100.
            if (Percents > 99)
            {
                var res = await EquipmentManager.ProvideHelp(GymOwner.Owner.ProfileId, EquipId);
                // On a false result the panel stays open at 100, and the next step calls
                // ProvideHelp again.
                if (res)
                {
                    FixHelpProvided.Dispatch(EquipId);
                    Panel.Hide();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null-conditional covers the case where the signal was never injected.
            RepairStepSignal?.RemoveListener(RepairStepImpl);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
