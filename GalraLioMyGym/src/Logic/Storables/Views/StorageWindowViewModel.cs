/*
 * Drives the storage window. It exposes bound capacity text, ratio, slider colour and a list of
 * item view models built from the injected storage's contents, and lets the player sell stored
 * items one unit at a time. Start fills the list once; each sale spends a unit, grants coins,
 * refreshes the bound properties and then resyncs the list. The list is updated in place: existing
 * rows get new amounts, new resources get rows, and rows for resources no longer stored are
 * removed.
 */
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI.Storables.Views;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Logic.Storables.Views
{
    [Binding]
    public class StorageWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// Slider colours chosen by NeedsUpgrade: fullColor above 90% capacity, normalColor
        /// otherwise.
        /// </summary>
        [SerializeField, UsedImplicitly, EditorAssigned] private Color normalColor;
        [SerializeField, UsedImplicitly, EditorAssigned] private Color fullColor;
        
        private IStorage storage;
        
        [Inject]
        public IStorage Storage
        {
            get { return storage; }
            // Any assignment, even of the same instance, raises change notices for every
            // storage-derived binding; ForceUpdateProperties relies on this.
            set
            {
                storage = value;
                OnPropertyChanged("CapacityRatio");
                OnPropertyChanged("StorablesCount");
                OnPropertyChanged("NeedsUpgrade");
                OnPropertyChanged("SliderColor");
                OnPropertyChanged("Storage");
            }
        }

        [Inject]
        public IRewarder Rewarder { get; set; }
        
        [Inject]
        public UserGainedSomething UserGainedSomething { get; set; }

        [Binding]
        public float CapacityRatio {
            get { return Storage.CapacityRatio; }
        }

        [Binding]
        public Color SliderColor {
            get { return NeedsUpgrade ? fullColor : normalColor; }
        }

        [Binding]
        public ObservableList<StorageItemViewModel> Content { get; } = new ObservableList<StorageItemViewModel>();

        private bool sellingMode;

        [Binding]
        public bool SellingMode {
            get { return sellingMode; }
            private set {
                if (sellingMode == value) return;
                sellingMode = value;
                OnPropertyChanged("SellingMode");
            }
        }

        [Binding]
        public string StorablesCount {
            // Shown as used over capacity, e.g. "45/50", or "52/50" once an add has gone past
            // capacity.
            get { return $"{Storage.CountTotal}/{Storage.Capacity}"; }
        }

        /// <summary>
        /// Starts locked and is unlocked at the end of UpdateItems.
        /// </summary>
        private bool scrollLocked = true;
        
        [Binding]
        public bool ScrollLocked {
            get { return scrollLocked; }
            set {
                if (scrollLocked == value) return;
                scrollLocked = value;
                OnPropertyChanged("ScrollLocked");
            }
        }

        [Binding]
        public bool NeedsUpgrade {
            // The threshold is strict: a ratio of exactly 0.9 still counts as normal, while 0.91
            // needs an upgrade.
            get { return Storage.CapacityRatio > 0.9f; }
        }
        
        protected override void Start()
        {
            base.Start();
            // Storage must already be injected here, because UpdateItems reads its contents.
            UpdateItems();
        }

        private void UpdateItems() {
            foreach (var storable in Storage.Storables) {
                // Rows are matched by resource type, so each type keeps a single row that is
                // updated rather than duplicated.
                StorageItemViewModel viewModel = Content.FirstOrDefault(model => model.Resource.Type == storable.Key);
                if (viewModel != null) {
                    viewModel.UpdateAmount(storable.Value);
                } else {
                    // New rows show amounts with an "x" prefix and route their callback to
                    // SellResource.
                    Content.Add(new StorageItemViewModel(new Resource(storable.Key, storable.Value)) {
                                                    Formatter = new PrefixAmountFormatter("x"),
                                                    CallbackAction = SellResource
                    });
                }
            }

            // Rows to remove are gathered first so that Content is not changed while the loop
            // below enumerates it.
            var absentInStorables = new System.Collections.Generic.List<StorageItemViewModel>();
            
            foreach (StorageItemViewModel viewModel in Content) {
                if (Storage.Storables.All(pair => pair.Key != viewModel.Resource.Type)) {
                    absentInStorables.Add(viewModel);
                }
            }
            foreach (StorageItemViewModel viewModel in absentInStorables) {
                Content.Remove(viewModel);
            }
            ScrollLocked = false;
        }

        [Binding]
        public void SwitchSellingMode(bool value) {
            SellingMode = value;
        }

        [Binding]
        public void SwitchSellingMode() {
            SellingMode = !SellingMode;
        }

        [Binding]
        public void Upgrade() {
            // Shows the storage-full warning through the scene's BasePresenter rather than buying
            // the upgrade here; it throws if no BasePresenter exists in the scene.
            Object.FindObjectOfType<BasePresenter>().playerProfileInteractionProvider.WarnStorageIsFull(false);
        }
        
        
        /// <summary>
        /// Sells exactly one unit. The price is the resource's bucks price converted to coins,
        /// divided by the coin exchange rate, then multiplied by 7.5% and truncated, e.g. 200 coins
        /// at rate 2 gives 100, times 0.075 is 7.5, so 7 coins.
        /// </summary>
        private void SellResource(Resource resource) {
            Storage.SpendResource(resource.Type, new SpendingInfo("Sell", resource.Type.Name()), 1);
            Coins coins = CurrencyExchange.PriceInFitbucks(resource.Type).Of<Coins>();
            int sellPrice = (int)((coins.Amount / coins.BucksExchangeRate) * 0.075f);
            Rewarder.GiveReward(new CurrencyReward(sellPrice.Of<Coins>()));
            UserGainedSomething.Dispatch("Coins", sellPrice,
                new SpendingInfo("Sell From Storage", resource.Type.ToString().Split('.').Last()), false);
            // Properties are refreshed before the list, so the capacity text and colour already
            // reflect the sale.
            ForceUpdateProperties();
            UpdateItems();
        }

        private void ForceUpdateProperties() {
            // Self-assignment runs the Storage setter, which raises every storage-derived property
            // change.
            Storage = Storage;
        }
    }
}
