/*
 * Base classes for UI presenters built on StrangeIoC views. The non-generic BasePresenter receives
 * injected services, looks up GUIRoot lazily and caches provider components found on its own
 * GameObject. BasePresenter<TPresenter, TLogic> adds an injected logic object, which receives the
 * presenter on Start and is notified on destruction. It also has helpers that set up the shared
 * confirmation window for buying sportsmen or coins and later reopen the presenter's view.
 * BasePresenter<TLogic> repeats the sportsman-purchase flow for a logic object that is assigned
 * rather than injected.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using strange.framework.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Base
{
    public class BasePresenter : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// This field is never assigned, so the default struct is used and caches GUIRoot itself on
        /// first access. Because it is accessed as a field and not copied, the cached value
        /// persists.
        /// </summary>
        private BasePresentationCommon basePresentationCommon;
        
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        
        [Inject]
        public IAnalytics Analytics { get; set; }
        
        [Inject]
        public IInjectionBinder Binder { get; set; }
        
        protected GUIRoot gui => basePresentationCommon.gui;
        
        private IClubInteractionProvider _clubInteractionProvider;
        public IClubInteractionProvider clubInteractionProvider => this.LazyGet(ref _clubInteractionProvider);
        
        private ICharacterInteractionProvider _characterInteractionProvider;
        public ICharacterInteractionProvider characterInteractionProvider => this.LazyGet(ref _characterInteractionProvider);
        
        private IEquipmentInteractionProvider _equipmentInteractionProvider;
        public IEquipmentInteractionProvider equipmentInteractionProvider => this.LazyGet(ref _equipmentInteractionProvider);
        
        private IQuestsInteractionProvider _questsInteractionProvider;
        public IQuestsInteractionProvider questsInteractionProvider => this.LazyGet(ref _questsInteractionProvider);
        
        private IAdsInteractionProvider _adsInteractionProvider;
        public IAdsInteractionProvider AdsInteractionProvider => this.LazyGet(ref _adsInteractionProvider);
        
        private IPlayerProfileInteractionProvider _playerProfileInteractionProvider;
        /// <summary>
        /// The method and the property below share one cached field, so either call fills it for
        /// both.
        /// </summary>
        public IPlayerProfileInteractionProvider GetPlayerProfileInteractionProvider() => this.LazyGet(ref _playerProfileInteractionProvider);
        
        public IPlayerProfileInteractionProvider playerProfileInteractionProvider => this.LazyGet(ref _playerProfileInteractionProvider);
        
        /// <summary>
        /// Returns the cached reference if it is set; otherwise it asks GetComponent&lt;T&gt; on
        /// this GameObject and stores the answer. A missing component leaves the field null, so the
        /// lookup repeats on the next access instead of being remembered as absent.
        /// </summary>
        private T LazyGet<T>(ref T link) where T : class
        {
            if (link != null)
                return link;
            link = gameObject.GetComponent<T>();
            return link;
        }
    }

    public class BasePresenter<TPresenter, TLogic> : BasePresenter, IPresenter<TLogic, TPresenter>
        where TPresenter : class, IPresenter<TLogic, TPresenter>
        where TLogic : ILogic<TLogic, TPresenter>
    {
        
        
        #region Injections

        /// <summary>
        /// Set by injection or by Subscribe. Start and OnDestroy call into it, and the purchase
        /// helpers need it to be a LogicComponent.
        /// </summary>
        [NotNull]
        [Inject] public TLogic logic { get; set; }

        [Inject]
        public IRewarder Rewarder { get; set; }
        #endregion

        #region Methods to override

        /// <summary>
        /// Wraps one sportsman of the given type as a single-entry list with count 1 and passes it
        /// to the list overload.
        /// </summary>
        public void EvaluateSportsmenPurchase(SportsmanType type, System.Action<Cost> onSuccess,
            System.Action<Cost> onFail, System.Action onCancel)
        {
            SportsmanCostUnit[] list = new SportsmanCostUnit[1];
            list[0].sportsmanType = type;
            list[0].count = 1;
            EvaluateSportsmenPurchase(list, onSuccess, onFail, onCancel);
        }

        /// <summary>
        /// base.Start runs first. Prepare then receives this presenter cast to TPresenter, which is
        /// null if the runtime type isn't a TPresenter.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            this.logic.Prepare(this as TPresenter);
        }

        public virtual void Subscribe(TLogic logic)
        {
            this.logic = logic;
        }

        public virtual void Unsubscribe(TLogic logic)
        {
        }

        protected override void OnDestroy()
        {
            // ReSharper disable once InconsistentNaming
            var _logic = logic;
            // logic is read once into a local. It is notified before the base view's own teardown
            // runs, and a null logic is skipped.
            _logic?.OnPresenterDestroyed(this as TPresenter);
            base.OnDestroy();
        }

        #endregion

        /// <summary>
        /// Fills the sportsmen-needed confirmation window and wires its two buttons. The outcome
        /// reaches the caller only through the three callbacks. If logic isn't a LogicComponent,
        /// the method logs and returns without touching the window.
        /// </summary>
        public void EvaluateSportsmenPurchase(SportsmanCostUnit[] list, System.Action<Cost> onSuccess,
            System.Action<Cost> onFail, System.Action onCancel)
        {
            var logicFacade = this.logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            var confirmWnd = gui.confirmWithBucks;

            Cost cost = LogicSportsmen.GetSportsmanCost(list);

            // случай когда надо только передать список спортсменов и сумму нужной оплаты
            confirmWnd.OnNeedSportsmen(list, cost.value);

            // When the agency feature is usable, the shop button opens the agency's buy tab and
            // arranges for this view to come back once the agency hides. Otherwise it shows a
            // message with the required level. onCancel runs in both cases.
            confirmWnd.OnOpenShop = () =>
            {
                var logicSportAgency = Binder.GetInstance<Logic.SportAgency.Facade.LogicSportAgency>();
                var answerSportAgency = logicSportAgency.CanUseMyFeature;

                if (answerSportAgency.CanUse)
                {
                    gui.sportsmenAgency.ShowBuyTab();
                    gui.sportsmenAgency.OnHideHandler.AddListener(GoBackToMyView);
                }
                else
                {
                    gui.confirmWnd.OnCustom(Loc.Get("sportAgencyUnlockHeader"),
                        Loc.Get("sportAgencyUnlockLVL", answerSportAgency.Level), null, false);
                }

                onCancel?.Invoke();
            };

            // Resolved when the window is set up, not when the player confirms.
            var playerProfile = Binder.GetInstance<IPlayerProfileManager>();
            confirmWnd.OnConfirm = () =>
            {
                // Only CanSpend is called here, with false as its second argument. onSuccess or
                // onFail receives the same cost, and the caller decides what follows.
                if (playerProfile.CanSpend(cost.ToItemPrice(), false))
                {
                    onSuccess?.Invoke(cost);
                }
                else
                {
                    onFail?.Invoke(cost);
                }
            };
        }

        /// <summary>
        /// Offers to cover a coin price with bucks. The coin amount is converted by
        /// CurrencyExchange.CoinsToFitBucks and shown in the window, and confirming spends the
        /// bucks and then grants the coins.
        /// </summary>
        [Obsolete]
        public void BuyCoinsForBucks(Cost cost, SpendingInfo info, System.Action onSuccess, System.Action onCancel = null)
        {
            var confirmWnd = gui.confirmWithBucks;
            var logicFacade = this.logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            Cost bucksPrice = new Cost
            {
                type = Cost.CostType.BucksOnly,
                value = CurrencyExchange.CoinsToFitBucks(cost.value)
            };

            confirmWnd.OnNeedResources2(cost.ToItemPrice(), bucksPrice.value, false, true);

            // The shop button opens the Bank window on coins, records the analytics event, calls
            // onCancel, and reopens this view once gui.xshop hides.
            confirmWnd.OnOpenShop = () =>
            {
                WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.Bank(),
                    new BankWindowOptions {Currency = CurrencyType.Coins});
                Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
                onCancel?.Invoke();
                gui.xshop.OnHideHandler.AddListener(GoBackToMyView);
            };

            var playerProfile = Binder.GetInstance<IPlayerProfileManager>();
            confirmWnd.OnConfirm = () =>
            {
                // Coins are granted only after SpendMoney returns true; otherwise onCancel runs
                // instead of onSuccess. The reward carries a SpendingInfo with the caller's item
                // type and the tag BuyWithBucks.
                if (playerProfile.SpendMoney(bucksPrice.ToItemPrice(), info))
                {
                    this.Rewarder.GiveReward(new RewardOptions()
                    {
                        Reward = new CurrencyReward(cost.value.Of<Coins>(), new SpendingInfo(info.ItemType, "BuyWithBucks"), false),
                        Explosion = OptionalPosition.Empty,
                        Particles = OptionalPosition.Empty
                    });
                    onSuccess();
                }
                else
                {
                    onCancel?.Invoke();
                }
            };
            // Closing the window calls onCancel directly, and a null onCancel is assigned as it
            // is.
            confirmWnd.OnCancel = onCancel;
        }

        #region Other methods
        /// <summary>
        /// Reopens this presenter's view after an agency or shop window it opened hides. Both hide
        /// listeners are removed first so a later hide doesn't run this again. The Show call goes
        /// through logicFacade.DelayedInvoke and is skipped if any window is current at that
        /// moment.
        /// </summary>
        protected virtual void GoBackToMyView()
        {
            var logicFacade = this.logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            var myView = GetView();

            if (myView != null)
            {
                gui.sportsmenAgency.OnHideHandler.RemoveListener(GoBackToMyView);
                gui.xshop.OnHideHandler.RemoveListener(GoBackToMyView);
                logicFacade.DelayedInvoke(() =>
                {
                    if(gui.windows.GetCurrentType().IsNot<View.UI.WindowTypes.NoWindow>()) return;
                    myView.Show();
                });
            }
            else
            {
                Debug.LogError("Can't execute GoBackToMyView(), View() == null, this = " + GetType());
            }
        }

        /// <summary>
        /// Returns null here, so GoBackToMyView only logs an error unless a subclass returns its
        /// view.
        /// </summary>
        protected virtual UIBaseView GetView()
        {
            return null;
        }

        /// <summary>
        /// Runs the action from a coroutine on this MonoBehaviour: after delay seconds when delay
        /// is positive, otherwise on the next frame, and never within the same call. Deactivating
        /// or destroying the GameObject drops the pending action.
        /// </summary>
        public void DelayedInvoke(System.Action action, float delay = 0f)
        {
            StartCoroutine(DelayedInvokeCoroutine(action, delay));
        }
        
        private IEnumerator DelayedInvokeCoroutine(System.Action action, float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);
            else
                yield return null;

            action?.Invoke();
        }
        #endregion
    }
    
    /// <summary>
    /// Variant whose logic is a plain public field that Subscribe leaves unset. The owner must
    /// assign it before the purchase helper or GoBackToMyView is used, or they log an error and
    /// stop.
    /// </summary>
    public class BasePresenter<TLogic> : BasePresenter
        where TLogic : class
    {
        public TLogic logic;

        
        public void EvaluateSportsmenPurchase(SportsmanType type, System.Action<Cost> onSuccess,
            System.Action<Cost> onFail, System.Action onCancel)
        {
            SportsmanCostUnit[] list = new SportsmanCostUnit[1];
            list[0].sportsmanType = type;
            list[0].count = 1;
            EvaluateSportsmenPurchase(list, onSuccess, onFail, onCancel);
        }

        public virtual void Subscribe(TLogic logic)
        {
        }

        /// <summary>
        /// Same flow as the list overload in BasePresenter&lt;TPresenter, TLogic&gt;, but reading
        /// the logic field.
        /// </summary>
        public void EvaluateSportsmenPurchase(SportsmanCostUnit[] list, System.Action<Cost> onSuccess,
            System.Action<Cost> onFail, System.Action onCancel)
        {
            var logicFacade = logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }
            
            var confirmWnd = gui.confirmWithBucks;
            
            Cost cost = LogicSportsmen.GetSportsmanCost(list);

            // случай когда надо только передать список спортсменов и сумму нужной оплаты
            confirmWnd.OnNeedSportsmen(list, cost.value);
            
            confirmWnd.OnOpenShop = () =>
            {
                var logicSportAgency = Binder.GetInstance<Logic.SportAgency.Facade.LogicSportAgency>();
                var answerSportAgency = logicSportAgency.CanUseMyFeature;

                if (answerSportAgency.CanUse)
                {
                    gui.sportsmenAgency.ShowBuyTab();
                    gui.sportsmenAgency.OnHideHandler.AddListener(GoBackToMyView);
                }
                else
                {
                    gui.confirmWnd.OnCustom(Loc.Get("sportAgencyUnlockHeader"),
                        Loc.Get("sportAgencyUnlockLVL", answerSportAgency.Level), null, false);
                }

                onCancel?.Invoke();
            };
            
            var playerProfile = Binder.GetInstance<IPlayerProfileManager>();
            confirmWnd.OnConfirm = () =>
            {
                if (playerProfile.CanSpend(cost.ToItemPrice(), false))
                {
                    onSuccess?.Invoke(cost);
                }
                else
                {
                    onFail?.Invoke(cost);
                }
            };
        }

        
        
        #region Other methods
        protected virtual void GoBackToMyView()
        {
            var logicFacade = logic as LogicComponent;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            var myView = GetView();

            if (myView != null)
            {
                // Only the agency listener is removed, since this class never adds one to
                // gui.xshop.
                gui.sportsmenAgency.OnHideHandler.RemoveListener(GoBackToMyView);
                logicFacade.DelayedInvoke(() =>
                {
                    if(gui.windows.GetCurrentType().IsNot<View.UI.WindowTypes.NoWindow>()) return;
                    myView.Show();
                });
            }
            else
            {
                Debug.LogError("Can't execute GoBackToMyView(), View() == null, this = " + GetType());
            }
        }

        protected virtual UIBaseView GetView()
        {
            return null;
        }
        
        #endregion
    }

    public struct BasePresentationCommon
    {
        private GUIRoot _gui;
        public GUIRoot gui => GetGUI();
        /// <summary>
        /// GetGUI assigns _gui inside the expression, so the lookup runs once and later calls
        /// return the stored value while it compares non-null.
        /// </summary>
        private GUIRoot GetGUI() => _gui != null ? _gui : _gui = GameObjectExtension.FindComponent<GUIRoot>("_GUIRoot");
    }
}
