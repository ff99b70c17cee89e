/*
 * Keeps one registry of UI views keyed by window type and funnels every show and hide through
 * OnShow, which shows the requested view, hides every other registered view except the tutorial
 * message, and then updates HUD modal flags, the overhead canvas, camera state, sound, analytics
 * and the open and close events. AddWindow wires each view's own show and hide callbacks back into
 * OnShow, so views switching themselves stay in sync with curType. Windows must be added before
 * ShowWindowById or CurrentWindow index them, and a GUIRoot must be set before any transition to
 * WindowTypes.None, which calls it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.CameraHelpers;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// WindowManager is responsible for picking up the right UI screen.
    /// </summary>
    public class WindowManager
    {
        // Services
        private Canvas _overheadUICanvas = null;
        private GalraLio.MyGym.View.UI.HUD.HUD _hud = null;

        /// <summary>
        /// One view per type; AddWindow logs and keeps the first view when a type is registered
        /// twice.
        /// </summary>
        private Dictionary<WindowTypes, GalraLio.MyGym.View.UI.Base.UIBaseView> wnds = new Dictionary<WindowTypes, GalraLio.MyGym.View.UI.Base.UIBaseView>();
        /// <summary>
        /// WindowTypes.None here means no window is open; CurrentWindow and CloseCurrentByUserClick
        /// rely on that.
        /// </summary>
        private WindowTypes curType;
        private GUIRoot gui;
        /// <summary>
        /// True only while OnShow runs its body; any nested OnShow call in that span is dropped
        /// with a log entry.
        /// </summary>
        private bool recursionShowGuard;

        /// <summary>
        /// While set, OnShow ignores every request, show or hide, and CloseCurrentByUserClick does
        /// nothing.
        /// </summary>
        private bool preventWindowClose;

        public WindowManager(Canvas overheadUICanvas, GalraLio.MyGym.View.UI.HUD.HUD hudObj, GUIRoot gui)
        {
            this.gui = gui;
            this._overheadUICanvas = overheadUICanvas;
            this._hud = hudObj;
        }

        public GalraLio.MyGym.View.UI.HUD.HUD hud
        {
            get
            {
                return _hud;
            }
        }

        public UIBaseView CurrentWindow
        {
            get
            {
                return curType == WindowTypes.None ? null : wnds[curType];
            }
        }

        public void SetGuiRoot(GUIRoot gui_)
        {
            gui = gui_;
        }

        public struct TStates
        {
            /// <summary>
            /// While true, OnShow only lets PopUp and None through.
            /// </summary>
            public bool inEditMode { get; set; }

            public void Reset()
            {
                inEditMode = false;
            }
        }
        public TStates states;


        /// <summary>
        /// Write-only; when no canvas was passed to the constructor it just logs an error.
        /// </summary>
        private bool overheadUIOn
        {
            set
            {
                if (_overheadUICanvas != null)
                    _overheadUICanvas.enabled = value;
                else
                    Debug.LogError("OverheadUI not connected to WindowManager");
            }
        }

        //  Public interface ============================================================================
        public void ShowWindowById(WindowTypes id, IWindowOptions options = null, bool show = true)
        {
            if (!wnds.ContainsKey(id))
                Debug.LogError(string.Format("No window with id {0}. Exception:", id));

            var wnd = wnds[id];
            Window window = wnd as Window;
            // Window views get the options through ShowWithOptions and the show flag is not used;
            // other views get Show(show).
            if (window != null)
            {
                window.ShowWithOptions(options);
            }
            else
            {
                wnd.Show(show);
            }
        }

        //  Following should be a separate class externally-seen facade of WindowManager ================
        public void AddWindow(WindowTypes id, MonoBehaviour mb)

        {
            if (mb == null)
                Debug.LogError("AddWindow mb is NULL for " + id.ToString());
            GameObject go = mb.gameObject;
            Window w = mb.GetComponent<Window>();
            // A view that is not a Window always starts active; a Window starts inactive unless it
            // asks to be preloaded.
            go.SetActive(w == null || w.NeedPreloadOnStart);
            var wnd = go.GetComponent<UIBaseView>();
            if (wnd != null)
            {
                // Each lambda captures its own id, so a view reports its own type; hiding any view
                // returns the manager to None.
                wnd.OnShow_WndManager = () => { OnShow(id); };
                wnd.OnHide_WndManager = () => { OnShowDefault(); };
                if (wnds.ContainsKey(id))
                    Debug.LogError(string.Format("Cannot have two windows with same type {0}. The first one is {1}, second: {2}", id, wnds[id].gameObject.name, mb.gameObject.name));
                else
                    wnds.Add(id, wnd);
            }
            else
            {
                Debug.LogError("WindowManager: object not inherited from UIBaseView");
            }
        }

        private void Hide(WindowTypes id)
        {
            wnds[id].ShowHideInternal(false);
        }

        private void OnShow(WindowTypes id)
        {
            if (preventWindowClose)
            {
                return;
            }

            if (recursionShowGuard)
            {
                if (id == WindowTypes.None)
                    Debug.LogFormat("Show/Hide recursion, request to hide windows is ignored! Stack:\n\n.{0}", UnityEngine.StackTraceUtility.ExtractStackTrace());
                else
                    Debug.LogWarningFormat("Show/Hide recursion, request to show {0} is ignored! Stack:\n\n.{1}", id, UnityEngine.StackTraceUtility.ExtractStackTrace());
                return; // !
            }

            if (states.inEditMode && (id != WindowTypes.PopUp) && (id != WindowTypes.None))
                return; // !

            recursionShowGuard = true;

            hud.wndMode = id == WindowTypes.None ? false : true;

            // prevType is kept for the close event; curType is set to None for the rest of the
            // switch, so event handlers below see None from GetCurrentType.
            var prevType = curType;
            if (curType != WindowTypes.None)
                curType = WindowTypes.None; // to prevent recursions

            foreach (var item in wnds)
            {
                // The tutorial message is left in whatever state it has, so it can stay over
                // another window.
                if (item.Key == WindowTypes.TutorialMsg)
                    continue;

                item.Value.ShowHideInternal(item.Key == id);
            }

            if (id == WindowTypes.None)
            {
                hud.modalMode = false;
                hud.modalModeTutorial = false;
                hud.modalModeConfirm = false;
                overheadUIOn = true;
                gui.SetRenderUIOnly(false);
                CameraController.instance.UnstashIfStashed();
            }
            else
            {
                // Confirm dialogs use the separate confirm flag with plain modal off; other
                // windows take modality from the view, and TutorialMsg then overrides both with
                // tutorial mode.
                if (id == WindowTypes.PopUp || id == WindowTypes.BuyWithResources)
                {
                    hud.modalModeConfirm = true;
                    hud.modalMode = false;
                }
                else
                {
                    hud.modalMode = wnds[id].isModal;
                }

                if (id == WindowTypes.TutorialMsg)
                {
                    hud.modalMode = false;
                    hud.modalModeTutorial = true;
                    hud.modalModeConfirm = false;
                }

                // The overhead canvas is hidden only for views that set hideOverhead.
                overheadUIOn = !wnds[id].hideOverhead;
                OnWindowOpened_Callback?.Invoke(wnds[id].isModal, wnds[id].hideOverhead);
                OnWindowOpenedEvent?.Invoke(id, wnds[id]);
                Sound.instance.WindowOpen(1.0f);
                Core.PersistentCore.instance.Analytics.DetailedGameEvent("Window Open", "Window Name", id.ToString());
            }

            curType = id;
            CameraReaction();

            recursionShowGuard = false;

            // Fires only on a window-to-None transition; switching straight from window A to
            // window B raises no close event for A.
            if (prevType != WindowTypes.None && id == WindowTypes.None)
                OnWindowCloseEvent?.Invoke(prevType);
        }

        public WindowTypes GetCurrentType()
        {
            return curType;
        }

        public void OnShowDefault()
        {
            OnShow(WindowTypes.None);
            // HUD refresh happens after the state switch, so it sees the final flags.
            hud.UpdateHUD();
        }

        public void InitialShow()
        {
            OnShow(WindowTypes.None);
        }

        public void CloseCurrentByUserClick()
        {
            if (preventWindowClose)
            {
                return;
            }

            // Closing goes through the view's own user-click path, whose hide callback then brings
            // the manager back to None.
            if (curType != WindowTypes.None)
                wnds[curType].HideByUserClick();
        }

        // --- our-public-game-specific --------------------------------
        private void CameraReaction()
        {
            var camCtrl = Camera.main.GetComponent<CameraController>();
            if (camCtrl == null)
                return;
            // For example VisitorQuests or SportsmansList being open leaves windowOpened false,
            // the same as no window.
            camCtrl.states.windowOpened = ((curType != WindowTypes.None) && (curType != WindowTypes.VisitorQuests) && (curType != WindowTypes.SportsmansList));
        }

        public void SetIgnoreButtonHandlingMode(bool enabled)
        {
            foreach (var item in wnds)
            {
                // The flag is inverted: passing true turns off button handling on every registered
                // view.
                item.Value.enableProcessButtonHandles = !enabled;
            }
        }

        //delegates
        public delegate void OnWindowOpened_Delegate(bool isModal, bool hideOverhead);
        public event OnWindowOpened_Delegate OnWindowOpened_Callback;
        public delegate void OnWindowViewOpened_Delegate( WindowTypes wt, UIBaseView wv );
        public event OnWindowViewOpened_Delegate OnWindowOpenedEvent;
        public delegate void OnWindowClose_Delegate( WindowTypes wt );
        public event OnWindowClose_Delegate OnWindowCloseEvent;

        public void PreventWindowClose(bool prevent)
        {
            preventWindowClose = prevent;
        }
    } // class WindowManager
} // namespace GalraLio.MyGym.View.UI
