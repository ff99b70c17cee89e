/*
 * HUD root component: Awake collects all HudElement children, including inactive ones, and looks
 * up named panels, focus points and the back button. It also binds clicks on the two modal
 * backgrounds to OnBackgroundClick. Mode changes go through the nested HudModeSelectStrategy,
 * which calls the private SetHUDMode. SetHUDMode refreshes only on an actual change, and UpdateHUD
 * then either shows every element or runs CustomDefaultView in its place. The strategy remembers
 * the mode before global view and restores it on leaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Player;
using GalraLio.MyGym.Data.Sportsmen;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.HUD.ExerciseSelector;
using GalraLio.MyGym.View.UI.HUD.Skip;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;

namespace GalraLio.MyGym.View.UI.HUD
{
	[AddComponentMenu("Kingdom/View/UI/HUD/HUD")]
	[DisallowMultipleComponent]
	public class HUD : UIGenericMonoBehaviour
	{
        /// <summary>
        /// Changed only through SetHUDMode, which the nested strategy class can call because nested
        /// types see private members.
        /// </summary>
        private HUDMode hudMode = HUDMode.Club;

        public HudModeSelectStrategy ModeSelectStrategy { get; private set; }
        public Button btnBack { get; private set; }
	    
		public event Action OnBackgroundClick;
		/// <summary>
		/// When set, UpdateHUD calls this instead of ShowAll, so elements are left to this
		/// delegate.
		/// </summary>
		public Action CustomDefaultView = null;//allow to call other methods instead of coded in this class

        /// <summary>
        /// Built with includeInactive true, so hidden elements are still found by Get,
        /// GetWindowOpener and ShowAll.
        /// </summary>
        private List<HudElement> elements;

        public PersonPanel.HUDPersonPanel personPanel { get; private set; }
        public SportsmanPanel sportsmanPanel { get; private set; }
        public ExerciseSelectorPanel exerciseSelectorPanel { get; private set; }
        public SkipPanel skipPanel { get; private set; }

        public RectTransform focusPointLeftMiddle { get; private set; }
        public RectTransform focusPointLeft025 { get; private set; }
        public RectTransform focusPointRightMiddle { get; private set; }
        public RectTransform focusPointRight025 { get; private set; }

        public bool IsSomeBottomSlidingPanelActive
        {
            // Both panels are assigned in Awake; reading this before Awake, or when a panel was
            // not found, throws.
            get { return exerciseSelectorPanel.isShown || skipPanel.isShown; }
        }
        
        private void Awake()
        {
            elements = GetComponentsInChildren<HudElement>(true).ToList();

            Transform botRight = transform.Find("BotRight");
            btnBack = botRight.GetComponentInChild<Button>("BtnBack");

            personPanel = transform.GetComponentInChild<HUDPersonPanel>("PersonPanel");
            sportsmanPanel = transform.GetComponentInChild<SportsmanPanel>("SportsmenPanel");
            exerciseSelectorPanel = transform.GetComponentInChild<ExerciseSelectorPanel>("ExerciseSelectorPanel");
            skipPanel = transform.GetComponentInChild<SkipPanel>("SkipPanel");

            // The as-cast yields null when the child is missing or has no RectTransform.
            focusPointLeftMiddle = transform.Find("FocusPointLeftMiddle") as RectTransform;
            focusPointLeft025 = transform.Find("FocusPointLeft025") as RectTransform;
            focusPointRightMiddle = transform.Find("FocusPointRightMiddle") as RectTransform;
            focusPointRight025 = transform.Find("FocusPointRight025") as RectTransform;

            // Only these two backgrounds get click handling; imgModalBkgConfirm, toggled by
            // modalModeConfirm, has none.
            BindBackgroundClick("imgModalBkg");
            BindBackgroundClick("imgModalBkgTutorial");

            ModeSelectStrategy = new HudModeSelectStrategy(this);
        }

	    private void BindBackgroundClick(string alias)
	    {
	        // Needs an EventTrigger on the aliased item. The new PointerClick entry is appended,
	        // so existing triggers stay.
	        EventTrigger imgModalBkgEventTrigger = this.genericView.GetComponent<EventTrigger>(alias);
	        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry.callback.AddListener((eventData) => { BackgroundClick(); });
            imgModalBkgEventTrigger.triggers.Add(entry);
        }
		
		/// <summary>
		/// Write-only; it forwards to the generic-view alias "sportsmenCout" as spelled there.
		/// </summary>
		public string sportsmenCount { 
			set {
			    genericView.SetText("sportsmenCout", value);
			}
		}
        	    
		public bool modalMode { 
			set {
                genericView.SetActive("imgModalBkg", value);
            }
		}	
		
		public bool modalModeTutorial { 
			set {
                genericView.SetActive("imgModalBkgTutorial", value);
			}
		}
		
		public bool modalModeConfirm { 
	        set {
                genericView.SetActive("imgModalBkgConfirm", value);
			}
		}

		public void ShowAll(bool show = true)
		{
		    foreach (HudElement element in elements)
		    {
		        // Each element receives the flag through TryShow and decides itself whether to
		        // change.
		        element.TryShow(show);
		    }
		}

	    public T Get<T>() where T : HudElement
	    {
	        // First throws InvalidOperationException when no element of type T exists; otherwise
	        // it returns the first in hierarchy order.
	        return elements.OfType<T>().First();
	    }

	    public HudWindowOpener GetWindowOpener(WindowTypes type)
	    {
	        // Throws InvalidOperationException if no opener reports this window type.
	        return elements.OfType<HudWindowOpener>()
	            .First(opener => opener.Type == type);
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
            // Setting the current mode again does not trigger UpdateHUD.
            if (hudMode != mode)
            {
                hudMode = mode;
                UpdateHUD();
            }
		}

        public bool wndMode { get; set; }
        	
		public void UpdateHUD()
		{
            if (this.CustomDefaultView == null)
            {
                ShowAll();
            }
            else
            {
                this.CustomDefaultView();
            }
		}

        public void OnPersonSelection()
        {
            UpdateHUD();
        }

        public HUDMode Mode { get { return hudMode; } }

        public class HudModeSelectStrategy
        {
            private HUD hud;
            /// <summary>
            /// The mode to restore when global view ends; it holds the enum default until first
            /// assigned.
            /// </summary>
            private HUDMode modeBehindGlobalView;

            public HudModeSelectStrategy(HUD hud)
            {
                this.hud = hud;
            }

            private bool IsInGlobalView { get; set; }

            /// <summary>
            /// Ignored while in global view, so editing cannot be toggled from there.
            /// </summary>
            public void SetEdit(bool value)
            {
                if (!IsInGlobalView)
                {
                    if (value)
                    {
                        hud.SetHUDMode(HUDMode.Editing);
                    }
                    else
                    {
                        hud.SetHUDMode(HUDMode.Club);
                    }
                }
            }

            /// <summary>
            /// Example: in Editing, SetGlobalView(true) stores Editing and switches to None, and
            /// SetGlobalView(false) restores Editing.
            /// </summary>
            public void SetGlobalView(bool value)
            {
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

            public void TryToBlatanlySetHudModeTo(HUDMode mode)
            {
                // Editing is routed through SetEdit(true), which does nothing during global view.
                // Other modes become the restore target and apply immediately only outside global
                // view.
                if (mode == HUDMode.Editing)
                {
                    SetEdit(true);
                    Debug.LogWarning("God damn. Use SetEdit next time!");
                    return;
                }

                modeBehindGlobalView = mode;
                if (IsInGlobalView)
                {
                    return;
                }

                hud.SetHUDMode(mode);
            }
        }
    }
}
