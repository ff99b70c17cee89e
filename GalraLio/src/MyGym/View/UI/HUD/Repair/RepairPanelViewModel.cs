/*
 * Backs the repair panel's UnityWeld bindings. Init pulls the repair cost, the player's available
 * resources and the premium price from the equipment manager and the selected actor. Setters skip
 * equal values, so bindings only hear real changes. BuyRepair, AskForHelp and ShareRequest are the
 * bound actions. BuyRepair and ShareRequest hide the owning panel. AskForHelp updates the label
 * and the help flag on success.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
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
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    [Binding]
    public class RepairPanelViewModel : HudPanelViewModel, INotifyPropertyChanged
    {
        [Inject]
        public ILogicEquipmentManager LogicEquipmentManager { get { return logicEquipmentManager; } set { if (object.Equals(logicEquipmentManager, value)) return; logicEquipmentManager = value; OnPropertyChanged(@"LogicEquipmentManager"); } }
        [Inject]
        public FixHelpRequested FixHelpRequested { get { return fixHelpRequested; } set { if (object.Equals(fixHelpRequested, value)) return; fixHelpRequested = value; OnPropertyChanged(@"FixHelpRequested"); } }
        [Inject]
        public FixHelpRequestShared FixHelpRequestShared { get { return fixHelpRequestShared; } set { if (object.Equals(fixHelpRequestShared, value)) return; fixHelpRequestShared = value; OnPropertyChanged(@"FixHelpRequestShared"); } }
        [Inject]
        public ISocialManager SocialManager { get { return socialManager; } set { if (object.Equals(socialManager, value)) return; socialManager = value; OnPropertyChanged(@"SocialManager"); } }

        /// <summary>
        /// ResourcesString and IsEnoughResources are computed from this value, so they are
        /// announced here too. Without that, their bindings would go stale.
        /// </summary>
        public int ResourcesAvailable { get { return resourcesAvailable; } set { if (resourcesAvailable == value) return; resourcesAvailable = value; OnPropertyChanged(@"ResourcesString"); OnPropertyChanged(@"IsEnoughResources"); OnPropertyChanged(@"ResourcesAvailable"); } }
        public int ResourcesCost { get { return resourcesCost; } set { if (resourcesCost == value) return; resourcesCost = value; OnPropertyChanged(@"ResourcesString"); OnPropertyChanged(@"IsEnoughResources"); OnPropertyChanged(@"ResourcesCost"); } }
        /// <summary>
        /// For example, available 3 and cost 5 give "&lt;color=...&gt;3&lt;/color&gt;/5" in the
        /// shortfall color. At 5/5 the color is the sufficient one.
        /// </summary>
        [Binding]
        public string ResourcesString { get { return string.Format(@"<color={0}>{1}</color>/{2}", ResourcesAvailable >= ResourcesCost ? "#FFFFFFFF" : "#FF9696FF", ResourcesAvailable, ResourcesCost); } }
        [Binding]
        public int FitBucksCost { get { return fitBucksCost; } set { if (fitBucksCost == value) return; fitBucksCost = value; OnPropertyChanged(@"FitBucksCost"); } }
        /// <summary>
        /// Equal amounts count as enough: a cost of 5 with 5 available is true.
        /// </summary>
        [Binding]
        public bool IsEnoughResources { get { return ResourcesCost <= ResourcesAvailable; } }
        [Binding]
        public string Label { get { return label; } private set { if (string.Equals(label, value, StringComparison.Ordinal)) return; label = value; OnPropertyChanged(@"Label"); } }
        [Binding]
        public bool HelpAlreadyRequested { get { return helpAlreadyRequested; } private set { if (helpAlreadyRequested == value) return; helpAlreadyRequested = value; OnPropertyChanged(@"HelpAlreadyRequested"); } }

        public int EquipmentId { get { return equipmentId; } set { if (equipmentId == value) return; equipmentId = value; OnPropertyChanged(@"EquipmentId"); } }

        public bool IsNetworkRequestInProgress { get { return isNetworkRequestInProgress; } set { if (isNetworkRequestInProgress == value) return; isNetworkRequestInProgress = value; OnPropertyChanged(@"IsNetworkRequestInProgress"); } }

        #region Public functions

        /// <summary>
        /// Cost is set before available. Each setter fires its own notifications, so bound text may
        /// briefly mix the new cost with the old amount.
        /// </summary>
        public void Init(IEquipmentActor eid)
        {
            Debug.Log(string.Format("Init panel for {0}", eid.id));
            var repairCost = LogicEquipmentManager.repairCost;
            ResourcesCost = repairCost.Amount;
            ResourcesAvailable = LogicEquipmentManager.repairResourcesAvailable;
            // The premium price comes from the resource type alone, not from the amount.
            FitBucksCost = CurrencyExchange.PriceInFitbucks(repairCost.Type);
            EquipmentId = eid.id;
            // The label follows the help flag just computed, so the two always agree after Init.
            HelpAlreadyRequested = eid.equipmentInfo.state == EquipmentState.BrokenHelpRequested;
            Label = HelpAlreadyRequested ?Loc.Get("idRepairRequested") : Loc.Get("idRepairRequest");
        }

        [Binding]
        public void BuyRepair()
        {
            LogicEquipmentManager.StartRepairEquipmentRequest(EquipmentId);
            // The panel closes right after the repair request is started. It does not wait for any
            // result.
            Panel.Hide();
        }

        [Binding]
        public async void AskForHelp()
        {
            // This flag is true only while the await is pending, so bindings can show progress. On
            // a false result, nothing else changes.
            IsNetworkRequestInProgress = true;
            bool helpRequested = await LogicEquipmentManager.AskForHelpRequest(EquipmentId);
            IsNetworkRequestInProgress = false;
            if (helpRequested)
            {
                // The signal, the flag and the label change only when the request succeeded.
                FixHelpRequested.Dispatch(EquipmentId);
                HelpAlreadyRequested = true;
                Label = Loc.Get("idRepairRequested");
                
            }
        }

        [Binding]
		public void ShareRequest()
        {
			// Builds a fixed text post and shares it to the network returned for
			// NetworkType.Facebook. The shared signal is dispatched and the panel hidden as soon
			// as Share returns, with its outcome not checked.
			var network = SocialManager.GetNetwork(NetworkType.Facebook);
			var post = new SocialPost();
			post.Text = "Could you Please help me? I have an Equipment that requires Fixig.";
	        post.LinkName = "My Gym: Fitness Studio Manager";
			network.Share(post);

            FixHelpRequestShared.Dispatch();
			Panel.Hide();
        }

        #endregion
        #region Private variables
        //fields
	    private ILogicEquipmentManager logicEquipmentManager;
        private int resourcesAvailable;
        private int resourcesCost;
        private FixHelpRequested fixHelpRequested;
        private int fitBucksCost;
        private int equipmentId;
	    private FixHelpRequestShared fixHelpRequestShared;
	    private ISocialManager socialManager;
        private bool helpAlreadyRequested;
        /// <summary>
        /// Starting from an empty string means the first Label assignment compares against a
        /// non-null value.
        /// </summary>
        private string label = string.Empty;
        private bool isNetworkRequestInProgress;

        #endregion
        #region Interface Implementations
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local makes the null check and the call use the same delegate, even if
            // a handler unsubscribes in between.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
