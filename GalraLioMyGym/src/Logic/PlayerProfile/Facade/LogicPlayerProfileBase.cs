/*
 * Keeps the player's saved profile (fit points, Facebook flag, advertisement data, level and
 * experience) and exposes it as properties that raise PropertyChanged. It also works out price
 * shortages and capped amounts against the injected wallet and storage, and runs the
 * pay-with-bucks confirmation popup. Start-up and loading follow a set order: PreStart resets the
 * data, builds the experience table and subscribes to the static storage-full event. The
 * persistence system then calls OnPreLoad, Deserialize, OnLoaded and OnPostLoad, or calls
 * OnLoadSkipped when there is no load. In this class most spending and reward methods do nothing
 * or return false, so their behaviour comes from overrides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;
using UnityEngine;
using AdvertisementsData = GalraLio.MyGym.Core.Advertisements.AdvertisementsData;
using CurrencyType = GalraLio.MyGym.Logic.Currencies.CurrencyType;
using PlayerProfileData = GalraLio.MyGym.Data.PlayerProfile.PlayerProfileData;

namespace GalraLio.MyGym.Logic.PlayerProfile.Facade {
    using PlayerProfileUpdatedEvent = GalraLio.MyGym.Logic.PlayerProfile.Events.PlayerProfileUpdatedEvent;

    /// <summary>
    /// Logic side of the player profile, paired with an IPresentationPlayerProfile presenter
    /// through LogicComponent, and the persistence target for ProfileSaveModel.
    /// </summary>
    public abstract class LogicPlayerProfileBase : LogicComponent<IPresentationPlayerProfile, ILogicPlayerProfile>,
                                                   ILogicPlayerProfile, IPlayerProfileManager, IPersistent<ProfileSaveModel> {
        /// <summary>
        /// Raised through OnPropertyChanged by the setters below, and only when the stored value
        /// actually changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each injected setter compares with Equals first, so assigning the same instance again
        /// raises no notification.
        /// </summary>
        [Inject]
        public LevelUpSignal LevelUpSignal
        {
            get => _LevelUpSignal;
            set
            {
                if (Equals(_LevelUpSignal, value)) {
                    return;
                }

                _LevelUpSignal = value;
                OnPropertyChanged("LevelUpSignal");
            }
        }

        [Inject]
        public LevelLoaded LevelLoaded
        {
            get => _LevelLoaded;
            set
            {
                if (Equals(_LevelLoaded, value)) {
                    return;
                }

                _LevelLoaded = value;
                OnPropertyChanged("LevelLoaded");
            }
        }

        [Inject]
        public FitPointsUpdated FitPointsUpdated
        {
            get => _FitPointsUpdated;
            set
            {
                if (Equals(_FitPointsUpdated, value)) {
                    return;
                }

                _FitPointsUpdated = value;
                OnPropertyChanged("FitPointsUpdated");
            }
        }

        [Inject]
        public ExperienceChanged ExperienceChanged
        {
            get => _ExperienceChanged;
            set
            {
                if (Equals(_ExperienceChanged, value)) {
                    return;
                }

                _ExperienceChanged = value;
                OnPropertyChanged("ExperienceChanged");
            }
        }

        [Inject]
        public IWallet Wallet
        {
            get => _Wallet;
            set
            {
                if (Equals(_Wallet, value)) {
                    return;
                }

                _Wallet = value;
                OnPropertyChanged("Wallet");
            }
        }

        [Inject]
        public IStorage Storage
        {
            get => _Storage;
            set
            {
                if (Equals(_Storage, value)) {
                    return;
                }

                _Storage = value;
                OnPropertyChanged("Storage");
            }
        }

        [Inject]
        public IRewarder Rewarder
        {
            // The getter is protected, so only subclasses can read the rewarder; the setter stays
            // public for injection.
            protected get => _Rewarder;
            set
            {
                if (Equals(_Rewarder, value)) {
                    return;
                }

                _Rewarder = value;
                OnPropertyChanged("Rewarder");
            }
        }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest
        {
            // The getter is private; its only reader here is the open-shop callback in
            // BuyCurrenciesForBucks.
            private get => _WindowWithOptionsRequest;
            set
            {
                if (Equals(_WindowWithOptionsRequest, value)) {
                    return;
                }

                _WindowWithOptionsRequest = value;
                OnPropertyChanged("WindowWithOptionsRequest");
            }
        }

        /// <summary>
        /// Returns 0 until InitExpLevel has created ExpLevel, which happens in OnLoaded or
        /// OnLoadSkipped.
        /// </summary>
        public int level => ExpLevel?.Level ?? 0;

        /// <summary>
        /// No level-up reward cost unless a subclass overrides this.
        /// </summary>
        public virtual Cost levelUpReward => null;

        /// <summary>
        /// Replacing ExpLevel also notifies level and experience, because both properties read
        /// through it.
        /// </summary>
        protected ExpLevel ExpLevel {
            get => _ExpLevel;
            set {
                if (Equals(_ExpLevel, value)) {
                    return;
                }

                _ExpLevel = value;
                OnPropertyChanged("level");
                OnPropertyChanged("experience");
                OnPropertyChanged("ExpLevel");
            }
        }

        public int experience => ExpLevel?.Experience ?? 0;
        public ExperienceLevels expLevels => _expLevels;

        /// <summary>
        /// Stored in the save model's data, so any change is persisted. The setter dispatches
        /// FitPointsUpdated before PropertyChanged and does nothing when the value is unchanged.
        /// </summary>
        public int fitPoints {
            get => persistentData.data.fitPoints;
            protected set {
                if (fitPoints == value) {
                    return;
                }

                persistentData.data.fitPoints = value;
                FitPointsUpdated.Dispatch(value);
                OnPropertyChanged("fitPoints");
            }
        }

        /// <summary>
        /// Only the main game keeps the answer (see LogicPlayerProfileGame).
        /// </summary>
        public virtual bool alreadyRateUs { get => false; set { } }

        /// <summary>
        /// Kept in the save data; the setter raises only PropertyChanged and sends no signal.
        /// </summary>
        public bool wasFBConnected {
            get => persistentData.data.wasConnectToFacebook;
            set {
                if (wasFBConnected == value) {
                    return;
                }

                persistentData.data.wasConnectToFacebook = value;
                OnPropertyChanged("wasFBConnected");
            }
        }

        /// <summary>
        /// Read from the save model; Serialize refreshes it from Advertisements.instance before
        /// each save.
        /// </summary>
        public AdvertisementsData adverticementsData => persistentData.adverticementsData;

        Priority IPersistent.LoadPriority => Priority.Simple;

        /// <summary>
        /// Swapping the whole model notifies every property that reads through it. Level and
        /// experience are not notified here, because they come from ExpLevel, which InitExpLevel
        /// rebuilds separately.
        /// </summary>
        protected ProfileSaveModel persistentData
        {
            get => _persistentData;
            set
            {
                if (Equals(_persistentData, value)) {
                    return;
                }

                _persistentData = value;
                OnPropertyChanged("fitPoints");
                OnPropertyChanged("wasFBConnected");
                OnPropertyChanged("adverticementsData");
                OnPropertyChanged("persistentData");
            }
        }

        /// <summary>
        /// Starts as a fresh model so properties that read through it have an object before any
        /// load runs.
        /// </summary>
        private ProfileSaveModel _persistentData = new ProfileSaveModel();
        private ExpLevel                 _ExpLevel;
        private ExperienceLevels         _expLevels;
        private ExperienceChanged        _ExperienceChanged;
        private FitPointsUpdated         _FitPointsUpdated;
        private IRewarder                _Rewarder;
        private IStorage                 _Storage;
        private IWallet                  _Wallet;
        private WindowWithOptionsRequest _WindowWithOptionsRequest;
        private LevelLoaded              _LevelLoaded;
        private LevelUpSignal            _LevelUpSignal;


        /// <summary>
        /// Resets profile data to defaults and builds the experience table from DataTables. The
        /// static handler subscribed here must be removed in CleanUp, or the static event would
        /// keep calling a cleaned-up instance.
        /// </summary>
        protected override void PreStart() {
            persistentData.data = new PlayerProfileData();
            _expLevels          = new ExperienceLevels(DataTables.instance.experienceLevels);

            StaticEvent<StorageIsFull.Delegate, bool>.Event += OnStorageIsFull;
        }

        protected override void CleanUp() {
            StaticEvent<StorageIsFull.Delegate, bool>.Event -= OnStorageIsFull;
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void AddPriceAsReward(ItemPrice price, SpendingInfo info, bool forceResourceAdd, bool fx = false) {
        }

        public virtual void AddResource(StorableType type, int value, SpendingInfo info, bool force) {
        }

        public virtual void AddExperience(int exp) {
        }

        /// <summary>
        /// Negative points lower the balance through the same setter but are not reported. For
        /// example, AddFitPoints(-5) subtracts 5 silently, and AddFitPoints(0) triggers nothing
        /// because the setter ignores an equal value.
        /// </summary>
        public virtual void AddFitPoints(int points) {
            fitPoints += points;

            if (points > 0) Analytics.FitbucksReceived(points, "AddFitpoints");
        }

        public virtual int GetFitPointsCount() {
            return fitPoints;
        }

        /// <summary>
        /// Returns false in this class, so nothing counts as affordable without an override.
        /// </summary>
        public virtual bool CanSpend(ItemPrice cost, bool forceFitBucks = false) {
            return false;
        }

        /// <summary>
        /// For each currency the shortfall is required minus held, and only when held is smaller: a
        /// price of 100 coins against 60 held gives 40 coins. Resource shortages are delegated to
        /// Storage through a type-to-amount dictionary, which throws if a resource type appears
        /// twice. A null result means nothing is short.
        /// </summary>
        public ItemPrice GetPriceShortage(ItemPrice price) {
            var resultCurrencies = new List<ICurrency>();

            foreach (var currency in price.Currencies) {
                var amount = Wallet.GetAmountOf(currency.Type);

                if (amount < currency.Amount) {
                    resultCurrencies.Add((currency.Amount - amount)
                                                  .Of(currency.Type));
                }
            }

            var resources = Storage.GetResourcesShortage(price.Resources
                                                              .ToDictionary(r => r.Type, r => r.Amount));

            return resultCurrencies.Any() || resources.Any()
                       ? new ItemPrice {
                           Currencies = resultCurrencies,
                           Resources = resources.Select(pair => new Resource(pair.Key, pair.Value)).ToList()
                       }
                       : null;
        }

        /// <summary>
        /// Caps each line at what the player holds: 100 coins wanted with 60 held gives 60. It
        /// returns an ItemPrice with one entry per input entry, including zero amounts, and never
        /// returns null.
        /// </summary>
        public ItemPrice GetAvailableAmounts(ItemPrice price) {
            var currencies = new List<ICurrency>();

            foreach (var currency in price.Currencies) {
                var amountOf = Wallet.GetAmountOf(currency.Type);
                currencies.Add(Math.Min(amountOf, currency.Amount)
                                   .Of(currency.Type));
            }

            var resources = new List<Resource>();

            foreach (var resource in price.Resources) {
                int currentAmount = Storage.GetResourcesCount(resource.Type);
                resources.Add(new Resource(resource.Type, Math.Min(currentAmount, resource.Amount)));
            }

            return new ItemPrice {Currencies = currencies, Resources = resources};
        }

        /// <summary>
        /// Base version spends nothing and reports zero converted bucks.
        /// </summary>
        public virtual bool SpendMoney(ItemPrice price, SpendingInfo info, out int convertedFitBucks,
                                       bool     spendBucksIfNecessary, bool sendConversionEvent) {
            convertedFitBucks = 0;
            return false;
        }

        /// <summary>
        ///     Покупает постоянно нужные(в любом случае) валюты за баксы
        /// </summary>
        /// <param name="currencies">Список валют на покупку</param>
        /// <param name="info">Спендинг</param>
        /// <param name="onSuccess">Действие в случае успешной покупки</param>
        public void BuyCurrenciesForBucks(List<ICurrency> currencies, SpendingInfo info, Action onSuccess,
                                          Action          onCancel = null) {
            // Needs a GUIRoot in the loaded scene, because it reads the popup straight from it.
            var root            = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var confirmWithBucks = root.confirmWithBucks;
            // The bucks price is the sum of each currency's FitBucks equivalent: currencies worth
            // 3 and 5 bucks give a price of 8 FitBucks.
            var bucksPrice = new ItemPrice(currencies.Sum(currency => currency.ToFitBucks()
                                                                             .Amount).Of<FitBucks>());
            // Fills the confirm popup with the currencies being bought and their total in bucks.
            confirmWithBucks.OnNeedResources2(new ItemPrice {Currencies = currencies}, bucksPrice.FitBucks().Amount, false, true);
            // Going to the shop opens the Bank window on the coins tab, logs the source, and
            // counts as a cancel for the caller.
            confirmWithBucks.OnOpenShop = () => {
                WindowWithOptionsRequest.Dispatch(new Bank(),
                                                  new BankWindowOptions {
                                                      Currency = CurrencyType.Coins
                                                  });
                Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
                onCancel?.Invoke();
            };
            // Spends through the two-argument SpendMoney, so overrides decide whether payment
            // succeeds. On success each currency is granted as a reward tagged BuyWithBucks, with
            // no explosion or particle position, and then onSuccess runs; it is invoked without a
            // null check, so callers must supply it. On failure onCancel runs.
            confirmWithBucks.OnConfirm = () => {
                if (SpendMoney(bucksPrice, info)) {
                    foreach (var currency in currencies) {
                        Rewarder.GiveReward(new RewardOptions {
                            Reward = new CurrencyReward(currency,
                                                        new SpendingInfo(info.ItemType, "BuyWithBucks"),
                                                        false),
                            Explosion = OptionalPosition.Empty,
                            Particles = OptionalPosition.Empty
                        });
                    }

                    onSuccess.Invoke();
                }
                else {
                    onCancel?.Invoke();
                }
            };

            // Assigned directly, so the popup's cancel callback may be null.
            confirmWithBucks.OnCancel = onCancel;
        }

        /// <summary>
        /// Both level-up reward methods are empty in this class.
        /// </summary>
        public virtual void GiveMultiplierLevelUpReward() {
        }

        public virtual void GiveLevelUpReward() {
        }

        /// <summary>
        /// Forwards with conversion events and spending bucks when necessary both turned off.
        /// </summary>
        public virtual bool SpendMoney(ItemPrice price, SpendingInfo info) {
            return SpendMoney(price, info, out _, false, false);
        }

        /// <summary>
        /// Returns a completed task with false; no purchase happens here.
        /// </summary>
        public virtual Task<bool> PurchaseInAppTransactionAsync(InAppItem item) {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Empty; defaults come from PreStart and OnPreLoad creating a fresh PlayerProfileData.
        /// </summary>
        void IPersistent.InitDefaultData() {
        }

        /// <summary>
        /// Adopts the loaded model as it is and always reports success. ExpLevel is not rebuilt
        /// here; OnLoaded does that.
        /// </summary>
        bool IPersistent<ProfileSaveModel>.Deserialize(ProfileSaveModel obj) {
            persistentData = obj;
            return true;
        }

        /// <summary>
        /// Copies the live advertisement data into the model, then returns the same instance the
        /// profile keeps changing.
        /// </summary>
        ProfileSaveModel IPersistent<ProfileSaveModel>.Serialize() {
            persistentData.adverticementsData = Advertisements.instance.data;
            return persistentData;
        }

        /// <summary>
        /// Resets the data so that loading starts from default values.
        /// </summary>
        void IPersistent.OnPreLoad() {
            persistentData.data = new PlayerProfileData();
        }

        /// <summary>
        /// Rebuilds ExpLevel from the saved data whether or not success is true; on failure it uses
        /// whatever data is then in the model.
        /// </summary>
        public virtual void OnLoaded(bool success) {
            InitExpLevel();
        }

        /// <summary>
        /// Stores the new level in the save data, dispatches the signal, then sends the static
        /// LevelUpEvent. That event reads level from ExpLevel, not from the argument.
        /// </summary>
        private void ExpLevelOnLeveledUp(int level) {
            persistentData.data.level = level;
            LevelUpSignal.Dispatch(level);

            SendLevelUpEvent();
        }

        /// <summary>
        /// Mirrors ExpLevel's experience and fraction into the save data so the next Serialize
        /// includes them; the signal carries the values passed in.
        /// </summary>
        private void ExpLevelOnExperienceUpdated(int currentExp, int diff) {
            persistentData.data.experience     = ExpLevel.Experience;
            persistentData.data.experienceFract = ExpLevel.ExpFract;
            ExperienceChanged.Dispatch(currentExp, diff);
        }

        /// <summary>
        /// Listeners are notified first, then advertisement timers advance by the offline time: 90
        /// minutes away gives SpendTime(5400). Only a PresentationPlayerProfileGame presenter gets
        /// the post-load call.
        /// </summary>
        public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) {
            PostLoadNotify();

            persistentData.adverticementsData?.SpendTime((float)timePassedSinceSave.TotalSeconds);
            (presenter as PresentationPlayerProfileGame)?.OnPostLoadEvent();
        }

        /// <summary>
        /// Broadcasts the current state: level, experience with a difference of 0 since nothing was
        /// gained, fit points, and finally the static profile-updated event.
        /// </summary>
        private void PostLoadNotify() {
            LevelLoaded.Dispatch(level);
            ExperienceChanged.Dispatch(experience, 0);
            FitPointsUpdated.Dispatch(fitPoints);

            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
        }

        /// <summary>
        /// Runs both load steps on whatever data is in the model at that point, but unlike
        /// OnPostLoad it does not advance advertisement time.
        /// </summary>
        public virtual void OnLoadSkipped() {
            InitExpLevel();

            PostLoadNotify();
        }

        /// <summary>
        /// Builds a new ExpLevel from the saved experience, fraction and level, and hooks both
        /// handlers so later gains are written back into the save data.
        /// </summary>
        private void InitExpLevel() {
            PlayerProfileData save = persistentData.data;
            ExpLevel               = new ExpLevel(save.experience, save.experienceFract, save.level,
                                    DataTables.instance.experienceLevels);

            ExpLevel.ExperienceUpdated += ExpLevelOnExperienceUpdated;
            ExpLevel.LeveledUp += ExpLevelOnLeveledUp;
        }

        /// <summary>
        /// Reaches the presenter only when it is a PresentationPlayerProfileBase; otherwise nothing
        /// happens.
        /// </summary>
        protected void SendPlayerProfileUpdatedEvent() {
            ((presenter as PresentationPlayerProfileBase))?.OnPlayerProfileUpdatedEvent();
        }

        protected void SendLevelUpEvent() {
            StaticEvent<LevelUpEvent.Delegate, int>.Send(level);
        }

        /// <summary>
        /// Only a PresentationPlayerProfileGame presenter receives this.
        /// </summary>
        public void SendNotEnoughMoneyEvent(ItemPrice price, bool useFitbucks) {
            (presenter as PresentationPlayerProfileGame)?.OnNotEnoughMoneyEvent(price, useFitbucks);
        }

        /// <summary>
        /// Handler for the static storage-full event subscribed in PreStart; it passes the warning
        /// flag on to the presenter.
        /// </summary>
        private void OnStorageIsFull(bool showWarningFirst) {
            (presenter as PresentationPlayerProfileBase)?.OnStorageIsFullEvent(showWarningFirst);
        }

        /// <summary>
        /// Virtual, so subclasses can change how notifications are raised.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
