/*
 * Holds the game's heads-up display. On Awake it collects every HudElement beneath it, including
 * inactive ones, along with named panels, focus points and the back button, and wires clicks on
 * two modal backgrounds to OnBackgroundClick. Refreshes are deferred: RequestUpdateHUD, once the
 * game has started, or the GameStarted signal sets a flag, and LateUpdate runs DoUpdateHUD at most
 * once per frame. DoUpdateHUD either calls CustomDefaultView or shows every element. Other code
 * changes the mode through the nested strategy, because SetHUDMode is private, and a mode change
 * refreshes at once instead of waiting for the frame.
 */
namespace GalraLio.MyGym.View.UI.HUD
{
	using Base;
	using JetBrains.Annotations;
	using Logic.Core;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Core;
	using Core.Strange.Signals;
	using Elements;
	using Elements.Buttons;
	using Data;
	using ExerciseSelector;
	using Fabric;
	using PersonPanel;
	using Shop;
	using Skip;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

    [AddComponentMenu("Kingdom/View/UI/HUD/HUD")]
	[DisallowMultipleComponent]
	public class HUD : UIGenericMonoBehaviourView
	{
		public Action CustomDefaultView;

        public Button btnBack { get; private set; }

        [Inject] public GameStarted GameStarted { get; set; }

        [Inject] public Game Game { get; set; }

        public HudModeSelectStrategy ModeSelectStrategy { get; private set; } 

        public event Action OnBackgroundClick;

		public HUDMode Mode => hudMode;

		/// <summary>
		/// Remembers the mode to return to after a global view and the mode before the last
		/// explicit switch. Example: in Club, SetGlobalView(true) stores Club and switches to None,
		/// and SetGlobalView(false) switches back to Club.
		/// </summary>
		public class HudModeSelectStrategy
		{
			public HudModeSelectStrategy(HUD hud)
			{
				this.hud = hud;
			}

			public void SetGlobalView(bool value)
			{
                if (ForbidGlobalViewSwitching)
                    return;

                IsInGlobalView = value;
                if (!value)
				{
					hud.SetHUDMode(modeBehindGlobalView);
				}
				else
				{
                    modeBehindGlobalView = hud.Mode;
                    hud.SetHUDMode(HUDMode.None);
				}
			}

            /// <summary>
            /// While the global view is up, only the mode to restore on leaving it changes, and the
            /// visible mode stays None. Otherwise the current mode is kept as the previous one
            /// before switching.
            /// </summary>
            public void TryToBlatanlySetHudModeTo(HUDMode mode)
            {
                modeBehindGlobalView = mode;
                if (IsInGlobalView) return;
                _previousMode = hud.Mode;
                hud.SetHUDMode(mode);
            }

            /// <summary>
            /// Goes through the same path, so it also stores the current mode as the previous one:
            /// from Club, switching to X and then calling this twice returns to Club, then to X
            /// again. Falls back to Club when no switch has been recorded.
            /// </summary>
            public void SetPreviousMode() 
            {
                TryToBlatanlySetHudModeTo(_previousMode ?? HUDMode.Club);
            }

            private HUD hud;

            private HUDMode modeBehindGlobalView;

            private HUDMode? _previousMode = null;

            private bool IsInGlobalView { get; set; }

            /// <summary>
            /// When true, SetGlobalView does nothing, so the global-view flag and the remembered
            /// mode stay as they are.
            /// </summary>
            public bool ForbidGlobalViewSwitching { get; set; }
        }

		public string sportsmenCount
		{
			set { genericView.SetText("sportsmenCout", value); }
		}

		public bool modalMode
		{
			set { genericView.SetActive("imgModalBkg", value); }
		}

		public bool modalModeTutorial
		{
			set { genericView.SetActive("imgModalBkgTutorial", value); }
		}

		public bool modalModeConfirm
		{
			set { genericView.SetActive("imgModalBkgConfirm", value); }
		}

		public bool wndMode {get; set;}

		public HUDPersonPanel personPanel {get; private set;}
		
		public SportsmanPanel sportsmanPanel { get; private set; }
		
		public ExerciseSelectorPanel exerciseSelectorPanel {get; private set;}
		
		public SkipPanel skipPanel {get; private set;}

		public RectTransform focusPointLeftMiddle { get; private set; }
    	
		public RectTransform focusPointLeft025 { get; private set; }
    	
		public RectTransform focusPointRightMiddle { get; private set; }
    	
		public RectTransform focusPointRight025 { get; private set; }

		public bool IsSomeBottomSlidingPanelActive => exerciseSelectorPanel.IsShown || skipPanel.IsShown;

		private HUDMode hudMode = HUDMode.Club;

		private List<HudElement> elements;
		
		protected override void Awake()
		{
			base.Awake();
			// The true argument includes inactive children, so hidden elements are still reached
			// by ShowAll, SuspendAll and the lookups.
			elements = GetComponentsInChildren<HudElement>(true).ToList();
			var view = transform.Find("BotRight");
			btnBack = view.GetComponentInChild<Button>("BtnBack");
			personPanel = transform.GetComponentInChild<HUDPersonPanel>("PersonPanel");
			sportsmanPanel = transform.GetComponentInChild<SportsmanPanel>("SportsmenPanel");
			exerciseSelectorPanel = transform.GetComponentInChild<ExerciseSelectorPanel>("ExerciseSelectorPanel");
			skipPanel = transform.GetComponentInChild<SkipPanel>("SkipPanel");
            focusPointLeftMiddle = transform.Find("FocusPointLeftMiddle") as RectTransform;
            focusPointLeft025 = transform.Find("FocusPointLeft025") as RectTransform;
            focusPointRightMiddle = transform.Find("FocusPointRightMiddle") as RectTransform;
            focusPointRight025 = transform.Find("FocusPointRight025") as RectTransform;
			// Only these two backgrounds forward clicks; the confirm background is toggled by
			// modalModeConfirm but gets no trigger.
			BindBackgroundClick("imgModalBkg");
			BindBackgroundClick("imgModalBkgTutorial");

			ModeSelectStrategy = new HudModeSelectStrategy(this);
		}

		protected override void Start()
		{
			base.Start();
			GameStarted.AddOnce(OnGameStarted);
		}

		[UsedImplicitly]
		private void LateUpdate()
		{
			// The flag is cleared before refreshing, so several requests in one frame collapse
			// into a single DoUpdateHUD call.
			if (hudUpdateRequested)
			{
				hudUpdateRequested = false;
				DoUpdateHUD();
			}
		}

		private void BindBackgroundClick(string alias)
		{
			var trigger = genericView.GetComponent<EventTrigger>(alias);
			var entry = new EventTrigger.Entry {eventID = EventTriggerType.PointerClick};
			entry.callback.AddListener(eventData => { BackgroundClick(); });
			trigger.triggers.Add(entry);
		}

		public void ShowAll(bool show = true)
		{
			foreach (HudElement hudElement in elements)
			{
				hudElement.TryShow(show);
			}
		}

		/// <summary>
		/// First throws when no element of type T exists, and GetWindowOpener throws the same way
		/// when no opener matches.
		/// </summary>
		public T Get<T>() where T:HudElement
		{
			return elements.OfType<T>().First();
		}

		public List<T> GetAll<T>() where T:HudElement
		{
			return elements.OfType<T>().ToList();
		}

		public HudWindowOpener GetWindowOpener(WindowType type)
		{
			return elements.OfType<HudWindowOpener>().First(opener => opener.Type.Equals(type));
		}
		
		public void BackgroundClick()
		{
			if (OnBackgroundClick != null)
			{
				OnBackgroundClick();
			}
		}

		private void SetHUDMode(HUDMode mode)
		{
			if (mode != hudMode)
			{
				hudMode = mode;
				DoUpdateHUD();
			}
		}

		private bool hudUpdateRequested;
		/// <summary>
		/// Requests made before the game starts are dropped; OnGameStarted sets the flag once the
		/// start signal fires.
		/// </summary>
		public void RequestUpdateHUD()
		{
            if (Game.HasStarted)
			    hudUpdateRequested = true;
		}
		
		/// <summary>
		/// When CustomDefaultView is set, it replaces the default and ShowAll is skipped.
		/// </summary>
		private void DoUpdateHUD()
		{
			if (CustomDefaultView == null)
			{
				ShowAll();
			}
			else
			{
				CustomDefaultView();
				return;
			}
		}

		public void SuspendAll(bool value)
		{
			foreach (HudElement hudElement in elements)
			{
				hudElement.IsSuspended = value;
			}
		}

		private void OnGameStarted(bool isInitialSave)
		{
			hudUpdateRequested = true;
		}
	}
}
