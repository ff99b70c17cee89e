/*
 * View model for the owner's repair panel. Init fills the cost, the available resources, the
 * fitbucks price, the id, the help-request state and the label from the equipment manager and the
 * selected actor. The bound actions then work on that state. BuyRepair starts a repair and hides
 * the panel. AskForHelp awaits a help request and, on success, dispatches FixHelpRequested and
 * switches the label. ShareRequest dispatches FixHelpRequestShared and hides the panel. Resource
 * setters also notify ResourcesString and IsEnoughResources, which derive from them.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Social;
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
    public class RepairPanelViewModel : HudPanelViewModel, INotifyPropertyChanged
    {
        private string label = "";

        private IEquipmentManager equipmentManager;
        private FixHelpRequested fixHelpRequested;
        private FixHelpRequestShared fixHelpRequestShared;
        private ISocialManager socialManager;
        private int resourcesAvailable;
        private int resourcesCost;
        private int fitBucksCost;
        private bool helpAlreadyRequested;
        private int equipmentId;
        /// <summary>
        /// True only while AskForHelp is awaiting the equipment manager.
        /// </summary>
        private bool isNetworkRequestInProgress;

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
        
        [Inject] public FixHelpRequested FixHelpRequested
        {
            get { return fixHelpRequested; }
            set
            {
                if (object.Equals(fixHelpRequested, value)) return;
                fixHelpRequested = value;
                OnPropertyChanged("FixHelpRequested");
            }
        }

        [Inject] public FixHelpRequestShared FixHelpRequestShared
        {
            get { return fixHelpRequestShared; }
            set
            {
                if (object.Equals(fixHelpRequestShared, value)) return;
                fixHelpRequestShared = value;
                OnPropertyChanged("FixHelpRequestShared");
            }
        }
        
        [Inject] public ISocialManager SocialManager
        {
            get { return socialManager; }
            set
            {
                if (object.Equals(socialManager, value)) return;
                socialManager = value;
                OnPropertyChanged("SocialManager");
            }
        }
        
        public int ResourcesAvailable
        {
            get { return resourcesAvailable; }
            // ResourcesString and IsEnoughResources are computed from this value, so their change
            // notices are raised with it.
            set
            {
                if (resourcesAvailable == value) return;
                resourcesAvailable = value;
                OnPropertyChanged("ResourcesString");
                OnPropertyChanged("IsEnoughResources");
                OnPropertyChanged("ResourcesAvailable");
            }
        }

        public int ResourcesCost
        {
            get { return resourcesCost; }
            // Same reason as ResourcesAvailable: the derived bindings must refresh when the cost
            // changes.
            set
            {
                if (resourcesCost == value) return;
                resourcesCost = value;
                OnPropertyChanged("ResourcesString");
                OnPropertyChanged("IsEnoughResources");
                OnPropertyChanged("ResourcesCost");
            }
        }

        /// <summary>
        /// Rich-text string with the available count colored. For example, 3 available with cost 5
        /// gives "&lt;color=#FF9696FF&gt;3&lt;/color&gt;/5", and 5 of 5 uses the other color.
        /// </summary>
        [Binding]
        public string ResourcesString => string.Format("<color={0}>{1}</color>/{2}", 
            ResourcesAvailable < ResourcesCost ? "#FF9696FF" : "#FFFFFFFF", 
            ResourcesAvailable, 
            ResourcesCost);

        [Binding]
        public int FitBucksCost
        {
            get { return fitBucksCost; }
            set
            {
                if (fitBucksCost == value) return;
                fitBucksCost = value;
                OnPropertyChanged("FitBucksCost");
            }
        }

        /// <summary>
        /// Equal amounts count as enough, e.g. 5 of 5 is true.
        /// </summary>
        [Binding]
        public bool IsEnoughResources => ResourcesCost <= ResourcesAvailable;

        [Binding]
        public string Label
        {
            get { return label; }
            // Only Init and a successful AskForHelp change the label.
            private set
            {
                if (string.Equals(label, value)) return;
                label = value;
                OnPropertyChanged("Label");
            }
        }

        [Binding]
        public bool HelpAlreadyRequested
        {
            get { return helpAlreadyRequested; }
            private set
            {
                if (helpAlreadyRequested == value) return;
                helpAlreadyRequested = value;
                OnPropertyChanged("HelpAlreadyRequested");
            }
        }

        public int EquipmentId
        {
            get { return equipmentId; }
            set
            {
                if (equipmentId == value) return;
                equipmentId = value;
                OnPropertyChanged("EquipmentId");
            }
        }

        public bool IsNetworkRequestInProgress
        {
            get { return isNetworkRequestInProgress; }
            set
            {
                if (isNetworkRequestInProgress == value) return;
                isNetworkRequestInProgress = value;
                OnPropertyChanged("IsNetworkRequestInProgress");
            }
        }
        
        /// <summary>
        /// Must run before the panel is shown, since the bound actions use EquipmentId and the
        /// manager values it sets.
        /// </summary>
        public void Init(IEquipmentActor eid)
        {
            Debug.Log(string.Format("Init panel for {0}", eid.id));
            var cost = EquipmentManager.repairCost;
            ResourcesCost = cost.Amount;
            ResourcesAvailable = EquipmentManager.repairResourcesAvailable;
            // The fitbucks price depends only on the cost's resource type, not on cost.Amount.
            FitBucksCost = CurrencyExchange.PriceInFitbucks(cost.Type);
            EquipmentId = eid.id;
            HelpAlreadyRequested = eid.equipmentInfo.state == EquipmentState.BrokenHelpRequested;
            // Depends on HelpAlreadyRequested, so it must be set after that line.
            Label = HelpAlreadyRequested ? Loc.Get("idRepairRequested") : Loc.Get("idRepairRequest");
        }

        [Binding]
        public void BuyRepair()
        {
            EquipmentManager.StartRepairEquipmentRequest(EquipmentId);
            // The panel hides right away, without waiting for the repair request to finish.
            Panel.Hide();
        }

        [Binding]
        public async void AskForHelp()
        {
            // The flag is raised for the duration of the await only.
            IsNetworkRequestInProgress = true;
            var isOk = await EquipmentManager.AskForHelpRequest(EquipmentId);
            IsNetworkRequestInProgress = false;
            // On failure nothing changes except the flag, so the player can ask again.
            if (isOk)
            {
                FixHelpRequested.Dispatch(EquipmentId);
                HelpAlreadyRequested = true;
                Label = Loc.Get("idRepairRequested");
            }
        }
        
        [Binding]
        public void ShareRequest()
        {
            FixHelpRequestShared.Dispatch();
            Panel.Hide();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
