/*
 * Lets the player help repair a friend's broken equipment in the demo level. Selecting a piece
 * whose owner asked for help opens a panel with a repair percentage, and each repair step raises
 * that percentage until help is sent. The panel keeps one percentage per equipment actor, so
 * reselecting a piece resumes where it stopped. The view model owns the value, the bound text and
 * progress, and the call that provides help. Steps travel as a signal carrying the equipment id,
 * and the view model reacts only to the id it is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.Core.Network;
using Object = UnityEngine.Object;
using System.ComponentModel;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data.Estate;
using UnityWeld.Binding;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.View.UI.HUD.Elements;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    public class FriendRepairPanel : HudPanel<FriendRepairPanelViewModel>
    {
        [Inject]
        public EquipmentSelected EquipmentSelected { get; set; }

        [Inject]
        public EquipmentDeselected EquipmentDeselected { get; set; }

        /// <summary>
        /// Remembered percentage per actor; entries are never removed, so there is one for every
        /// actor selected so far.
        /// </summary>
        IDictionary<IEquipmentActor, int> percents = new Dictionary<IEquipmentActor, int>(); 
        System.Random random = new System.Random();

        protected override void Start()
        {
            base.Start();

            EquipmentDeselected.AddListener(OnEquipDeselected);
            EquipmentSelected.AddListener(OnEquipSelected);
        }

        private void OnEquipSelected(IEquipmentActor equipmentActor)
        {
            // Other states or game modes leave the panel as it is; Show runs only after both view
            // model values are set.
            if (equipmentActor.equipmentInfo.state == EquipmentState.BrokenHelpRequested && PersistentCore.gameMode == GameMode.DemoLevel)
            {
                if (!percents.ContainsKey(equipmentActor))
                {
                    // A piece's first selection starts at a random value from 25 to 44, because
                    // Next excludes its upper bound.
                    percents[equipmentActor] = random.Next(25, 45);
                }
                ViewModel.Percents = percents[equipmentActor];
                ViewModel.EquipId = equipmentActor.id;
                
                Show();
            }
        }

        private void OnEquipDeselected(IEquipmentActor equipmentActor)
        {
            // Hide runs first. The percentage is saved only when the deselected actor is the one
            // the view model shows, so deselecting a different piece does not overwrite that
            // piece's stored value.
            Hide();

            if(equipmentActor != null && ViewModel != null) {
                if(ViewModel.EquipId == equipmentActor.id) {
                    percents[equipmentActor] = ViewModel.Percents;
                }
            }
        }

    }

    [Binding]
    public class FriendRepairPanelViewModel : HudPanelViewModel, INotifyPropertyChanged
    {
        ILogicEquipmentManager equipmentManager;
        IRepairManager repairManager;
        FixHelpProvided fixHelpProvided;
        GymOwner gymOwner;
        RepairStepSignal repairStepSignal;

        /// <summary>
        /// Bound text, for example "37%".
        /// </summary>
        [Binding]
        public string PercentsText { get { return string.Format("{0}%", Percents); } }

        /// <summary>
        /// Fraction for a progress bar; for example, 37 gives 0.37.
        /// </summary>
        [Binding]
        public float Progress { get { return Percents / 100f; }  }

        int percents;
        public int Percents
        {
            get
            {
                return percents;
            }

            set
            {
                // An equal value returns early so bindings are not notified; a change notifies the
                // two derived properties as well as Percents itself.
                if (percents == value)
                {
                    return;
                }

                percents = value;

                OnPropertyChanged("PercentsText");
                OnPropertyChanged("Progress");
                OnPropertyChanged("Percents");
            }
        }

        int equipId;
        public int EquipId
        {
            get
            {
                return equipId;
            }

            set
            {
                // Equal ids raise no notice, so reselecting the same piece only notifies through
                // Percents when that value differs.
                if (equipId == value)
                {
                    return;
                }

                equipId = value;

                OnPropertyChanged("EquipId");
            }
        }

        [Inject]
        public ILogicEquipmentManager EquipmentManager
        {
            get
            {
                return equipmentManager;
            }

            set
            {
                // The injected services follow the same pattern as the bound values: an equal
                // instance is ignored, and a new one raises a change notice under its own name.
                if (Equals(equipmentManager, value))
                {
                    return;
                }

                equipmentManager = value;

                OnPropertyChanged("EquipmentManager");
            }
        }

        [Inject]
        public FixHelpProvided FixHelpProvided
        {
            get
            {
                return fixHelpProvided;
            }

            set
            {
                if (Equals(fixHelpProvided, value))
                {
                    return;
                }

                fixHelpProvided = value;

                OnPropertyChanged("FixHelpProvided");
            }
        }

        [Inject]
        public GymOwner GymOwner
        {
            get
            {
                return gymOwner;
            }

            set
            {
                if (Equals(gymOwner, value))
                {
                    return;
                }

                gymOwner = value;

                OnPropertyChanged("GymOwner");
            }
        }

        [Inject]
        public RepairStepSignal RepairStepSignal
        {
            get
            {
                return repairStepSignal;
            }

            set
            {
                if (Equals(repairStepSignal, value))
                {
                    return;
                }

                repairStepSignal = value;

                OnPropertyChanged("RepairStepSignal");
            }
        }

        /// <summary>
        /// Bound UI action that sends a step as a signal with the shown id, rather than changing
        /// the percentage directly.
        /// </summary>
        [Binding]
        public void RepairStep()
        {
            RepairStepSignal.Dispatch(EquipId);
        }

		[PostConstruct]
        public void Init()
        {
            // Subscribes after injection because the signal comes from an injected property.
            RepairStepSignal.AddListener(RepairStepImpl);
		}

        async void RepairStepImpl(int id)
        {
            // Ignores steps for any other piece of equipment.
            if(id != EquipId) {
                return;
            }
            // Each step adds 5 to 15 points (Random.value from 0 to 1, times 10, plus 5,
            // truncated) and caps the total at 100; for example, 37 plus 9 gives 46.
            Percents = System.Math.Min(100, Percents + (int)(UnityEngine.Random.value * 10f + 5));
            // Above 99 can only mean 100 after the cap. ProvideHelp is awaited with the gym
            // owner's profile id and the equipment id, and only a true result dispatches
            // FixHelpProvided and hides the panel.
            if (Percents > 99)
            {
                var end = await EquipmentManager.ProvideHelp(GymOwner.Owner.ProfileId, EquipId);
                if (end)
                {
                    FixHelpProvided.Dispatch(EquipId);
                    Panel.Hide();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null check covers the object being destroyed before injection has set the
            // signal.
            if (RepairStepSignal != null)
            {
                RepairStepSignal.RemoveListener(RepairStepImpl);
            }
        }

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Keeps the event's backing field out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            { 
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
