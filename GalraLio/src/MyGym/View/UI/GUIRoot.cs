/*
 * Root of the game UI that locates every UI view under it and routes window requests to a
 * WindowManager. Awake gathers, by reflection, each public property typed as a
 * UIGenericMonoBehaviour or UIGenericMonoBehaviourView subclass and fills it with the matching
 * child component; Start then builds and injects the WindowManager, registers the views that
 * report a window type, and subscribes to the show, show-with-options and hide signals before the
 * first display. The static instance, set in Awake and cleared in OnDestroy, backs static helpers
 * for tutorial rect isolation and hiding windows.
 */
namespace GalraLio.MyGym.View.UI {

	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	using Actions;

	using UnityEngine;
	using UnityEngine.Assertions;

	using View.Actions;
	using View.UI.Base;
	using View.UI.DailyBonus;
	using View.UI.HUD;
	using View.UI.Juice;
	using View.UI.Quests;
	using View.UI.Shop;
	using View.UI.Trainers;

	using Windows;
	using Windows.General;

	using Trainers;

	using strange.extensions.mediation.impl;
	using Core.Strange.Signals;

	[AddComponentMenu("Kingdom/View/UI/GUI Root")]
	public class GUIRoot : View {

		#region Singleton

		/// <summary>
		/// Assigned in Awake and nulled in OnDestroy; the static helpers at the end dereference it,
		/// so they work only while a GUIRoot exists.
		/// </summary>
		public static GUIRoot instance;

		#endregion

		#region Fields (View)

		//===========================================================================

		/// <summary>
		/// GUI interaction mask. Widgets on layers with this mask will be available for user
		/// interaction.
		/// </summary>
		public LayerMask UIOnlyLayerMask;

		public LeanTweenType windowOpeningType;
		public float windowOpeningTime;
		/// <summary>
		/// Canvas of the OverheadUIManager, looked up in Start; until then it is null and
		/// ToggleOverheadUI does nothing.
		/// </summary>
		private Canvas overheadUICanvas;
		/// <summary>
		/// Culling mask Camera.main had in Awake, kept so SetRenderUIOnly(false) can restore it; it
		/// is not captured if no main camera existed then.
		/// </summary>
		private LayerMask defaultMainCameraLayerMask;

		/// <summary>
		/// The UI Camera.
		/// </summary>
		public Camera UICamera;

		/// <summary>
		/// Parents of the windows built from prefabs; this object when left unassigned.
		/// </summary>
		[SerializeField] private Transform windowsParent;
		/// <summary>
		/// When unassigned, Start passes this object's transform in its place.
		/// </summary>
		[SerializeField] private Transform popupsParent;
		#endregion

		#region Strange Fields and Properties
		//===========================================================================
		
		#region Signals
		[Inject]
		public WindowRequestSignal WindowRequestSignal { get; set; }

		/// <summary>
		/// The three request signals get listeners in Start and lose them in OnDestroy; each is
		/// null-checked both times, so an unbound signal is skipped.
		/// </summary>
		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequestSignal { get; set; }

		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }

		#endregion

		#region Injected services
		/// <summary>Current game session; HUD elements ask it whether the main gym or a visit is shown.</summary>
		[Inject]
		public Logic.Core.Game Game { get; set; }

		/// <summary>Player profile logic; HUD elements read the player's level from it.</summary>
		[Inject]
		public Logic.PlayerProfile.Facade.ILogicPlayerProfile PlayerProfile { get; set; }

		/// <summary>The context's injection binder, for views that inject objects they create.</summary>
		[Inject]
		public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }
		#endregion

		#region Properties

		/// <summary>
		/// Created in Start, so anything that reaches windows, including HideWindows, must run
		/// after Start.
		/// </summary>
		public WindowManager windows { get; private set; }

		/// <summary>
		/// This and the view properties below have private setters yet are filled in
		/// SetUpProperties through PropertyInfo.SetValue, which can call a non-public setter.
		/// </summary>
		public HUD.HUD hud { get; private set; }


		public ConfirmWnd confirmWnd { get; private set; }

		public ConfirmWithBucks confirmWithBucks { get; private set; }
		
		public Windows.Quests.DailyQuestsWindow dailyQuests { get; private set; }

		public DailyBonusView dailyBonus { get; private set; }

		public VisitorQuestsView visitorQuests { get; private set; }

		public LevelUpView levelUp { get; private set; }

		public SettingsWindow settingsWnd { get; private set; }

		public TutorialMsgView tutorialMsg { get; private set; }

		public TutorialModalMsgView tutorialMsgModal { get; private set; }

		public UiFx fx { get; private set; }

		public BuyWithResourcesView buyWithResources { get; private set; }
		public DbgView dbgView { get; private set; }

		public SportsmenView sportsmen { get; private set; }

		public SportLaneQuestView sportLaneQuest { get; private set; }

		public SportTimeQuestView sportTimeQuest { get; private set; }

		public SportsmenAgencyView sportsmenAgency { get; private set; }


		public SportsmanTrainingView sportsmanTrainingView { get; private set; }

		public GymUnlockView gymUnlock { get; private set; }

		public RateUsView rateUs { get; private set; }

		public PromoView promo { get; private set; }

		public RankAchievmentsView rankAchievements { get; private set; }

		public RankLvlUpView rankLvlUp { get; private set; }

		public UpgradeEquipmentView upgradeEquipment { get; private set; }

		public HQView hq { get; private set; }

		public SportClubLockedView sportClubLockedView { get; private set; }
		public JuiceBarLockedView juiceBarLockedView { get; private set; }
		public JuiceBarLockedWindow JuiceBarLockedWindow { get; private set; }
		public SportAgencyLockedView sportAgencyLockedView { get; private set; }
		public BeachLockedWindow beachLockedView { get; private set; }
		public StadiumLockedView stadiumLockedView { get; private set; }
		public MakeJuiceView makeJuice { get; private set; }

		public TrainersView trainers { get; private set; }

		public TrainerInfoView trainerInfo { get; private set; }

		public WheelOfFortuneView wheelOfFortune { get; private set; }
		public Windows.Friends.FriendsWindow friends { get; private set; }

		public ShopWindow xshop { get; private set; }

		public BankWindow bank { get; private set; }

		public LeaderboardWindowView leaderboard { get; private set; }

		public TooltipView tooltip { get; private set; }

		public StyleWindowView styleWindow { get; private set; }

		/// <summary>
		/// Filled in Awake by SetUpProperties with every public property whose type derives from
		/// UIGenericMonoBehaviour or UIGenericMonoBehaviourView (the HUD); Start reads it again to
		/// register windows.
		/// </summary>
		private IEnumerable<PropertyInfo> uiBaseViewProps;

		#endregion

		#endregion
		/// <summary>
		/// SetUpProperties runs before the tooltip line because tooltip is one of the properties it
		/// fills; with no TooltipView child the property is null and that line throws.
		/// </summary>
		protected override void Awake() {
			base.Awake();
			instance = this;
			SetUpProperties();
			if (null != Camera.main) {
				defaultMainCameraLayerMask = (LayerMask) Camera.main.cullingMask;
			}

			// The tooltip stays active from here until Start switches it off again.
			tooltip.gameObject.SetActive(true);
            // Overwrites any inspector value with the first Camera on this object or its active
            // children.
            UICamera = GetComponentInChildren<Camera>();
		}

		protected override void Start() {
			base.Start();
			if (dbgView != null) {
				dbgView.gameObject.SetActive(true);
			}
			// Requires OverheadUIManager.instance to be set by the time this Start runs.
			overheadUICanvas = OverheadUI.OverheadUIManager.instance.gameObject.GetComponent<Canvas>();
			// The manager receives the overhead canvas and the hud found earlier, so both lookups
			// must come before this line.
			windows = new WindowManager(overheadUICanvas, hud, this, windowsParent != null ? windowsParent : transform, popupsParent != null ? popupsParent : transform);
			// Fills the manager's injected members, as it is built with new rather than by the
			// injector.
			Binder.injector.Inject(windows, false);
			// uiBaseViewProps is a deferred Where query, so it is filtered again here; views with
			// no child instance are null and OfType drops them along with views that provide no
			// window type.
			var windowsInfo = uiBaseViewProps
				.Select(info => info.GetValue(this))
				.OfType<IWindowTypeProvider>()
				.ToList();
			foreach (var windowInfo in windowsInfo) {
				// OtherWindowType is never registered, so those views cannot be opened by id
				// through the window signals.
				if (!(windowInfo.Type is WindowTypes.OtherWindowType) && windowInfo is MonoBehaviour) {
					// Registered under its type so ShowWindowById can find it; a view that reports
					// a type but is not a MonoBehaviour is skipped.
					windows.AddWindow(windowInfo.Type, (MonoBehaviour)windowInfo);
				}
			}

            // Clicks on the HUD background go to the window manager from here on.
            hud.OnBackgroundClick += windows.OnBackgroundClick; 

			tooltip.gameObject.SetActive(false);

            var inputHandler = GetComponent<ButtonInputHandler>();
            if (inputHandler != null)
            {

            }

            // Listeners are attached only after every window is registered, so a request arriving
            // now finds its window.
            if (WindowRequestSignal != null)
                WindowRequestSignal.AddListener(ShowWindow);

            if (WindowWithOptionsRequestSignal != null)
                WindowWithOptionsRequestSignal.AddListener(ShowWindowWithOptions);

            if (WindowHideRequest != null)
                WindowHideRequest.AddListener(HideWindows);

            // Runs last, once windows, the background click route and all listeners are in place.
            windows.InitialShow();
        }

		/// <summary>
		/// GetProperties returns public properties only, so a view needs a public property here to
		/// be discovered; the child search includes inactive objects so hidden windows are found.
		/// </summary>
		private void SetUpProperties() {
			uiBaseViewProps = GetType().GetProperties()
				.Where(info => info.PropertyType.IsSubclassOf(typeof (UIGenericMonoBehaviour)) || info.PropertyType.IsSubclassOf(typeof (UIGenericMonoBehaviourView)));
			foreach (var uiBaseViewProp in uiBaseViewProps) {
				var uiViewInstances = transform.GetComponentsInChildren(uiBaseViewProp.PropertyType, true);
				// Example: two ShopWindow objects under the root log this error and xshop still
				// gets the first one returned; with none, FirstOrDefault gives null.
				if (uiViewInstances.Length > 1) {
					Debug.LogError(string.Format("There are more than one object of type {0} in guiroot", uiBaseViewProp.PropertyType));
				}
				uiBaseViewProp.SetValue(this, uiViewInstances.FirstOrDefault());
			}
		}

        void ShowWindow(WindowType id)
        {
            windows.ShowWindowById(id);
        }

        /// <summary>
        /// Listener for WindowWithOptionsRequest; also called directly by the money dialogs to open
        /// the bank on a given currency tab.
        /// </summary>
        void ShowWindowWithOptions(WindowType id, IWindowOptions options)
        {
            windows.ShowWindowById(id, options);
        }

		/// <summary>
		/// Removes the same method groups added in Start; delegates made from the same method on
		/// the same object compare equal, so each removal matches its addition.
		/// </summary>
		protected override void OnDestroy() {
			base.OnDestroy();
            if (WindowRequestSignal != null)
                WindowRequestSignal.RemoveListener(ShowWindow);
            if (WindowWithOptionsRequestSignal != null)
                WindowWithOptionsRequestSignal.RemoveListener(ShowWindowWithOptions);
            if (WindowHideRequest != null)
                WindowHideRequest.RemoveListener(HideWindows);

            ButtonInputHandler inputHandler = GetComponent<ButtonInputHandler>();
			if (inputHandler != null) {
				
			}
			instance = null;
		}

		//===========================================================================

		public void ToggleOverheadUI(bool enable) {
			if (overheadUICanvas != null) {
				overheadUICanvas.enabled = enable;
			}
		}

		/// <summary>
		/// true limits Camera.main to UIOnlyLayerMask; false puts back the mask saved in Awake.
		/// </summary>
		public void SetRenderUIOnly(bool uiOnly) {
			if (null != Camera.main) {
				Camera.main.cullingMask = uiOnly ? UIOnlyLayerMask : defaultMainCameraLayerMask;
			}
		}

		public void NeedMoneyMsg(MyGym.Data.Cost price, bool spendBucksIfNecessary = false) {
			// The type is rewritten before ToItemPrice, so both the dialog price and the branch
			// below see BucksOnly.
			if (spendBucksIfNecessary) {
				price.type = MyGym.Data.Cost.CostType.BucksOnly;
			}

			confirmWnd.OnNeedMoney(price.ToItemPrice());

            // Only a CoinsOnly price reaches the coins tab; BucksOnly and every other type open
            // the bank on fit bucks, and each choice logs the same analytics event.
            if (price.type == MyGym.Data.Cost.CostType.CoinsOnly)
            {
                confirmWnd.OnConfirm = () => {
                    var windowId = new WindowTypes.Bank();
                    var options = new BankWindowOptions
                    {
                        Currency = Logic.Currencies.CurrencyType.Coins
                    };

                    ShowWindowWithOptions(windowId, options);
                    Core.PersistentCore.instance.Analytics
						.DetailedGameEvent("Bank Open", "From", "PopUp");
                };
            }
            else if (price.type == MyGym.Data.Cost.CostType.BucksOnly || spendBucksIfNecessary)
            {
                confirmWnd.OnConfirm = () => {
                    var windowId = new WindowTypes.Bank();
                    var options = new BankWindowOptions
                    {
                        Currency = Logic.Currencies.CurrencyType.FitBucks
                    };

                    ShowWindowWithOptions(windowId, options);
                    Core.PersistentCore.instance.Analytics
						.DetailedGameEvent("Bank Open", "From", "PopUp");
                };
            }
            else
            {
                confirmWnd.OnConfirm = () => {
                    var windowId = new WindowTypes.Bank();
                    var options = new BankWindowOptions
                    {
                        Currency = Logic.Currencies.CurrencyType.FitBucks
                    };

                    ShowWindowWithOptions(windowId, options);
                    Core.PersistentCore.instance.Analytics
						.DetailedGameEvent("Bank Open", "From", "PopUp");
                };
            }
			
			ToggleOverheadUI(false);
		}

		/// <summary>
		/// ItemPrice form of NeedMoneyMsg: shows the not-enough-money dialog for the price;
		/// confirming opens the bank on the coins tab for a coins-only price (unless
		/// spendBucksIfNecessary), otherwise on the fit bucks tab.
		/// </summary>
		public void NeedMoneyMsg(Logic.Shop.Items.ItemPrice price, bool spendBucksIfNecessary = false) {
			confirmWnd.OnNeedMoney(price);

			// Worked case: a coins-only price with the flag off gives Coins; the same price with
			// the flag on gives FitBucks. The result is captured by the lambda below.
			var currency = (!spendBucksIfNecessary && Logic.Shop.Items.ItemPriceExtensions.IsCoinsOnly(price))
				? Logic.Currencies.CurrencyType.Coins
				: Logic.Currencies.CurrencyType.FitBucks;
			confirmWnd.OnConfirm = () => {
				ShowWindowWithOptions(new WindowTypes.Bank(), new BankWindowOptions { Currency = currency });
				Core.PersistentCore.instance.Analytics
					.DetailedGameEvent("Bank Open", "From", "PopUp");
			};

			// As in the Cost form, the overhead canvas stays hidden after the dialog.
			ToggleOverheadUI(false);
		}

        /// <summary>
        /// Highlights rect through the tutorial message view with zero offset; needs a live
        /// instance.
        /// </summary>
        public static void IsolateRect(RectTransform rect, bool isShadowVisible) {
			instance.tutorialMsg.ShowRectAt(rect, Vector2.zero, isShadowVisible);
		}

		public static void ResetIsolatedRect() {
			instance.tutorialMsg.HideRect();
		}

		/// <summary>
		/// Static so it can be a listener of WindowHideRequest; asks the manager to return to its
		/// default display.
		/// </summary>
		public static void HideWindows() {
			instance.windows.OnShowDefault();
		}
	}
}
