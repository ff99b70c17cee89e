/*
 * Tracks which UI window is current and shows, swaps and closes windows. Scene windows are
 * registered once through AddWindow, kept in a dictionary and only shown or hidden. Windows that
 * ShowWindowById instantiates from prefabs are kept in a list and destroyed on close. Both kinds
 * report back through their OnShow_WndManager and OnHide_WndManager callbacks, which lead into
 * OnShow, OnShowDefault or Close. OnShow sets curType, hides the other registered windows,
 * switches the HUD modal flags and the overhead canvas, updates the camera, and fires open and
 * close events and signals. A reentrancy flag and a prevent-close flag both gate OnShow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Managing what windows are open and closed on the screen
    /// </summary>
    public class WindowManager {
	    /// <summary>
	    /// States of GUI. 
	    /// </summary>
	    public struct TStates
	    {
		    /// <summary>
		    /// In edit mode something cannot be changed and ignored
		    /// </summary>
		    public bool inEditMode { get; set; }

		    /// <summary>
		    /// Reset this instance.
		    /// </summary>
		    public void Reset()
		    {
			    inEditMode = false;
		    }
	    }

        /// <summary>
        /// OnShow, ShowWindowById and Close use these injected members without null checks, so they
        /// must be set before any window is shown.
        /// </summary>
        [Inject]
        public IAnalytics Analytics { get; set; }
        [Inject]
        public Windows.IWindowPrefabProvider WindowPrefabProvider { get; set; }
        [Inject]
        public Core.Strange.Signals.WindowOpened WindowOpened { get; set; }
        [Inject]
        public Core.Strange.Signals.WindowClosed WindowClosed { get; set; }
        
        /// <summary>
        /// For a real window, OnShow raises the first event with its isModal and hideOverhead flags
        /// and the second with its type and view. OnWindowCloseEvent fires with the previous type
        /// after a switch, or from Close when the closed type was current.
        /// </summary>
        public event OnWindowOpened_Delegate OnWindowOpened_Callback;
        public event OnWindowViewOpened_Delegate OnWindowOpenedEvent;
        public event OnWindowClose_Delegate OnWindowCloseEvent;
        
        private Canvas _overheadUICanvas;
        private HUD.HUD _hud;
        private GUIRoot gui;
	    

	    public HUD.HUD hud => _hud;

        /// <summary>
        /// Holds one registered scene view per type. A second view with the same type is logged and
        /// not stored.
        /// </summary>
        private Dictionary<WindowType, UIBaseView> wnds = new Dictionary<WindowType, UIBaseView>();
        
	    /// <summary>
	    /// The states.
	    /// </summary>
	    public TStates states;

	    /// <summary>
	    /// Holds prefab instances that are alive. Each is added 0.05 s after ShowWindowById and
	    /// removed when Close or CloseWindows destroys it.
	    /// </summary>
	    private List<Window> openWindowsFromResources = new List<Window>();
        
	    /// <summary>
	    /// Instantiated windows are parented here: pop-ups under popupsParent, others under
	    /// windowsParent, unless the prefab asks for the global UI.
	    /// </summary>
	    private Transform windowsParent;
	    private Transform popupsParent;

	    /// <summary>
	    /// Create new WindowManager with overeadUI canvas, HUDObject, GUIRoot and transforms of windows parents
	    /// </summary>
	    /// <param name="overheadUICanvas">Overhead UI canvas.</param>
	    /// <param name="hudObj">Hud object.</param>
	    /// <param name="gui">GUIRoot.</param>
	    /// <param name="windowsParent">Windows parent.</param>
	    /// <param name="popupsParent">Popups parent.</param>
	    public WindowManager(Canvas overheadUICanvas, HUD.HUD hudObj, GUIRoot gui, Transform windowsParent, Transform popupsParent) {
		    this.gui = gui;
		    this.windowsParent = windowsParent;
		    this.popupsParent = popupsParent;
            
            this._overheadUICanvas = overheadUICanvas;
            this._hud = hudObj;
        }
        
        /// <summary>
        /// Gets a current being show window
        /// </summary>
        public UIBaseView CurrentWindow
        {
            get
            {
                // The order of checks matters. With no current type the result is null even if
                // instances exist. A registered view of the current type comes next. Otherwise the
                // first instantiated window is returned, whatever its type.
                if (curType is NoWindow)
                    return null;

                if (wnds.ContainsKey(curType))
                    return wnds[curType];

                if (openWindowsFromResources.Any())
                    return openWindowsFromResources.First();
                
                return null;
            }
        }

	    /// <summary>
	    /// Sets the GUIRoot.
	    /// </summary>
	    /// <param name="gui_">GUIRoot.</param>
	    public void SetGuiRoot(GUIRoot gui_) {
		    gui = gui_;
	    }
        
        /// <summary>
        /// Shows the window by its identifier.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="options">Options.</param>
        /// <param name="show">If set to <c>true</c> show.</param>
        public void ShowWindowById(WindowType id, IWindowOptions options = null, bool show = true)
        {
	        // Re-showing the current type: a Window that supports update only receives the new
	        // options, with no new instance, OnShow or events.
	        if (curType.Equals(id))
	        {
		        var currentWindow = CurrentWindow as Window;
		        if (currentWindow != null && currentWindow.SupportsUpdate)
		        {
			        currentWindow.UpdateWithOptions(options);
			        return;
		        }
	        }
	        
	        Debug.Log($"Showing {id}");
		    
		    // Types with no registered scene view come from prefabs and get a new instance on each
		    // call.
		    if (!wnds.ContainsKey(id)) {
			    // If this prefab type is already current, its live instances are closed and
			    // destroyed first, so two copies do not stack.
			    if (curType.Equals(id)) {
				    var stale = openWindowsFromResources.Where(o => o.Type.Equals(id)).ToList();
				    foreach (var old in stale) {
					    old.BeforeClose();
					    UnityEngine.Object.Destroy(old.gameObject);
					    openWindowsFromResources.Remove(old);
				    }
			    }
			    var window = WindowPrefabProvider.GetWindowById(id);

			    Transform parent;
			    // ShowOnGlobalUi takes priority over IsPopUp. The global parent is looked up by
			    // scene path on each call.
			    if (window.ShowOnGlobalUi) {
				    parent = GameObject.Find("Global UI/Windows").transform;
			    }
			    else {
				    parent = window.IsPopUp ? popupsParent : windowsParent;
			    }

			    var wnd = UnityEngine.Object.Instantiate(window, parent);
			    // When the instance reports that it has appeared, OnShow makes it the current
			    // window. curType is not changed before that.
			    wnd.OnShow_WndManager = () =>
			    {
				    OnShow(wnd);
			    };

			    // A CloseAllOnHide window returns the screen to no window when hidden, through
			    // OnShowDefault. Other windows close only their own type.
			    if (wnd.CloseAllOnHide) {
	                wnd.OnHide_WndManager = OnShowDefault;
				} else {
					wnd.OnHide_WndManager = () => Close(wnd.Type);
				}

			    // The window starts at zero scale and is shown 0.05 seconds later, so it is hidden
			    // until ShowWithOptions applies its appearance; it counts as open from then on, so a
			    // window shown in between does not close it first.
			    wnd.transform.localScale = Vector3.zero;

			    DG.Tweening.DOVirtual.DelayedCall(0.05f, () =>
			    {
				    openWindowsFromResources.Add(wnd);
				    wnd.ShowWithOptions(options);
			    });
			    
			    return;
		    }

		    // For a registered view, a Window gets ShowWithOptions and ignores show. Any other
		    // view uses Show(show), so passing false hides it.
		    var w = wnds[id];
		    var optionsWindow = w as Window;
		    if (optionsWindow != null)
		    {
			    optionsWindow.ShowWithOptions(options);
		    }
		    else
		    {
			    w.Show(show);
		    }
	    }
	    
	    
	    /// <summary>
	    /// Add window with identifier id and MonoBehaviour
	    /// </summary>
	    /// <param name="id">Identifier.</param>
	    /// <param name="mb">Mb.</param>
	    public void AddWindow(WindowType id, MonoBehaviour mb) {
		    var go = mb.gameObject;
		    var w = mb.GetComponent<Window>();
		    // A view starts active only if it is not a Window or if it asks to be preloaded.
		    go.SetActive(w == null || w.NeedPreloadOnStart);
		    var view = go.GetComponent<UIBaseView>();
		    if (view != null) {
					// Both callbacks are set before the duplicate check, so a second view of the
					// same type still routes its show and hide here, even though it is not stored.
					view.OnShow_WndManager = () =>
					{
						OnShow (view);
					};
					view.OnHide_WndManager = () =>
					{
						OnShowDefault ();
					};
					if (wnds.ContainsKey (id)) {
						Debug.LogError (String.Format ("Cannot have two windows with same type {0}. The first one is {1}, second: {2}", id, wnds[id].gameObject.name, mb.gameObject.name));
					} else {
						wnds.Add (id, view);
					}
		    } else {
				Debug.LogError("WindowManager: object not inherited from UIBaseView");
			}
        }
	    
	    
	    /// <summary>
	    /// Raises the show event.
	    /// </summary>
	    /// <param name="window">Window.</param>
	    void OnShow(UIBaseView window) {
		    // A null window means no window. This is how OnShowDefault and InitialShow return to
		    // the bare scene.
		    var type = window?.Type ?? new NoWindow();
		    
		    Debug.Log($"on show {type}");
		    // While close is prevented, every request is dropped, including the request to clear.
		    if (preventWindowClose) return;

		    // Show or hide requests made while OnShow is still running are dropped, not queued.
		    if (recursionShowGuard)
		    {
			    if (type is NoWindow) {
				    Debug.LogFormat("Show/Hide recursion, request to hide windows is ignored! Stack:\n\n.{0}",StackTraceUtility.ExtractStackTrace());
			    } else {
				    Debug.LogWarningFormat("Show/Hide recursion, request to show {0} is ignored! Stack:\n\n.{1}", type, StackTraceUtility.ExtractStackTrace());
			    }
			    return;
		    }

			// hiding any overlap in edit mode
			if (this.states.inEditMode && type.IsNot<PopUp>() && type.IsNot<NoWindow>()) return;
		    
		    recursionShowGuard = true;

		    hud.wndMode = type.IsNot<NoWindow>();
		    
		    // The previous type is kept so its close event can fire after the new state is in
		    // place.
		    WindowType last = curType;
		    
		    if (curType.IsNot<NoWindow>()) {
			    curType = new NoWindow ();
		    }

		    // Only the registered view of the new type is shown and all others are hidden.
		    // Tutorial message views are skipped and keep their state.
		    foreach (var p in wnds) {
				if (p.Key is TutorialMsg)
					continue;
			   	 p.Value.ShowHideInternal(p.Key.Equals(type));
		    }

		    // Instances of other types are destroyed unless the shown window's CloseAllOnShow is
		    // false. For a null window, any instance whose type is not NoWindow is destroyed.
		    CloseWindows(window);

		    
		    // Back to no window: all three modal flags are cleared, the overhead UI is enabled and
		    // any stashed camera state is restored.
		    if (type is NoWindow) {
			     hud.modalMode = false;
			     hud.modalModeTutorial = false;
			     hud.modalModeConfirm = false;
			     overheadUIOn = true;
			    CameraController.instance.UnstashIfStashed();
        } else {
				// For prefab windows, the flags are read from the prefab asset, not from the live
				// instance.
				var w = wnds.ContainsKey(type) ? wnds[type] : WindowPrefabProvider.GetWindowById(type);
				
				// Modal dialogs leave the HUD modal flags as they are. Pop-ups and buy windows use
				// the confirm mode. Other windows take isModal, and tutorial messages then
				// override it with the tutorial mode.
				if (!(type is ModalDialog)) {
				     if (type is PopUp || type is BuyWithResources) {
					     hud.modalModeConfirm = true;
					     hud.modalMode = false;
				     } else {
					     hud.modalMode = w.isModal;
				     }
				     
				     if (type is TutorialMsg) {
					     hud.modalMode = false;
					     hud.modalModeTutorial = true;
					     hud.modalModeConfirm = false;
				     }
			     }
				 overheadUIOn = !w.hideOverhead;

			     OnWindowOpened_Callback?.Invoke(w.isModal,w.hideOverhead);

				 OnWindowOpenedEvent?.Invoke(type, w);
				 WindowOpened.Dispatch(type);

			     Sound.instance.WindowOpen(1f);

				// The logged name is the last dot-separated part of the type string, e.g.
				// "Windows.Shop" gives "Shop".
				Analytics.DetailedGameEvent("Window Open", "Window Name", type.ToString().Split('.').Last());
		    }
		    curType = type;
			// CameraReaction reads curType, so it must run after curType is assigned.
			CameraReaction();
			
		    // The guard is released before the close events, so handlers of those events can open
		    // windows again.
		    recursionShowGuard = false;

			// On a switch from one window to another, the close event for the old type fires after
			// the new one is current.
			if (last.IsNot<NoWindow>()) {
				OnWindowCloseEvent?.Invoke(last);
				WindowClosed.Dispatch(last);
			}
	    }

	    public WindowType GetCurrentType() {
	        return curType;
	    }

	    /// <summary>
	    /// Raises the show default event.
	    /// </summary>
		public void OnShowDefault() {
			// CloseWindows runs even when OnShow then drops the request because of the guard or
			// the prevent flag.
			CloseWindows(null);
			OnShow(null);

			hud.RequestUpdateHUD();
		}
	    
	    /// <summary>
	    /// Close the specified type.
	    /// </summary>
	    /// <param name="type">Type.</param>
	    void Close(WindowType type) {
		    // Closing a modal dialog keeps the HUD modal flags, matching OnShow, which never sets
		    // them for dialogs.
		    if(!(type is ModalDialog)) {
				hud.modalMode = false;
			    hud.modalModeTutorial = false;
			    hud.modalModeConfirm = false;
		    }	
		    overheadUIOn = true;
		    // Closing a type that is not current still resets the HUD flags and destroys its
		    // instances, but fires no close events.
		    if (curType.Equals(type)) {
			    curType = new NoWindow();
			    hud.wndMode = false;
			    OnWindowCloseEvent?.Invoke(type);
			    WindowClosed.Dispatch(type);
		    }
		    // Destruction is delayed by 0.02 s. The loop walks the live list and removes from a
		    // copy, and the copy then replaces the list.
		    DG.Tweening.DOVirtual.DelayedCall(0.02f, () => {
			  var cache = openWindowsFromResources.ToList();

			    foreach(var wnd in openWindowsFromResources) {
				    if(wnd.Type.Equals(type)) {
                        wnd.BeforeClose();
                        UnityEngine.Object.Destroy(wnd.gameObject);
					    cache.Remove(wnd);
				    }
			    }

			    openWindowsFromResources = cache;
			    
			    // Clears the camera's open-window state on every close, whatever CameraReaction
			    // last set.
			    var cam = Camera.main?.GetComponent<CameraController>();
			    if (cam != null)
				    cam.states.windowOpened = false;
		    });
	    }

	    
	    /// <summary>
	    /// Closes all windows except [except] window
	    /// </summary>
	    void CloseWindows(UIBaseView except = null) {
		    // A window whose CloseAllOnShow is false leaves all instances alive.
		    if (except != null && !except.CloseAllOnShow) return;
			WindowType exceptType = except?.Type ?? new NoWindow();
			var cache = openWindowsFromResources.ToList();

			// Walks the live list and removes from a copy, so the indices stay valid during the
			// loop.
			for (int i = 0; i < openWindowsFromResources.Count; i++) {
				var window = openWindowsFromResources[i];
				if (!window.Type.Equals(exceptType)) {
				    window.BeforeClose();
				    UnityEngine.Object.Destroy(window.gameObject);
				    cache.Remove(window);
			    }
			}
			
			openWindowsFromResources = cache;
	    }
	    
	    
	    /// <summary>
	    /// Initial open event
	    /// </summary>
	    public void InitialShow()
	    {
		    // Applies the no-window state once at start: registered non-tutorial views are hidden
		    // and the HUD modes are cleared.
		    OnShow(null);
	    }

	    
	    /// <summary>
	    /// Activates/Deactivates the overhead UI.
	    /// </summary>
	    /// <value><c>true</c> if overhead UI on; otherwise, <c>false</c>.</value>
		bool overheadUIOn {
			// The property is write-only. A missing canvas is logged on each write, not thrown.
			set {
				if (_overheadUICanvas != null)
					_overheadUICanvas.enabled = value;
				else
					Debug.LogError ("OverheadUI not connected to WindowManager");
			}
		}

		/// <summary>
		/// Is true only while OnShow is switching state.
		/// </summary>
		private bool recursionShowGuard = false;
	    private WindowType curType = new NoWindow();
	    /// <summary>
	    /// PreventWindowClose sets this flag. It blocks both OnShow and background clicks.
	    /// </summary>
	    private bool preventWindowClose = false;

        public void OnBackgroundClick()
	    {
            if (preventWindowClose)
	            return;

            // A registered view of the current type and the first instance of that type can both
            // receive the same click.
            if (curType.IsNot<NoWindow>())
            {
                if(wnds.ContainsKey(curType))
                {
                    wnds[curType].OnBackgroundClick();
                }
                openWindowsFromResources
                 .FirstOrDefault(window => window.Type.Equals(curType))?.OnBackgroundClick();
            }
        }

        void CameraReaction()
        {
            var cam = Camera.main?.GetComponent<CameraController>();
            if (cam == null)
                return;

            // windowOpened is false with no window and for the five listed types, so those windows
            // leave the camera as if nothing were open.
            cam.states.windowOpened = curType.IsNot<NoWindow>() && curType.IsNot<VisitorQuests>()
                                            && curType.IsNot<BuyWithResources>() && curType.IsNot<GymCustomize>()
	                                        && curType.IsNot<SportsmansList>();
        }

        /// <summary>
        /// Only registered scene views are affected. Instantiated windows keep their button
        /// handling.
        /// </summary>
        public void SetIgnoreButtonHandlingMode(bool enabled)
	    {
		    foreach (var wnd in wnds)
		    {
			    wnd.Value.enableProcessButtonHandles = !enabled;
		    }
	    }

	    public void PreventWindowClose(bool prevent)
	    {
		    preventWindowClose = prevent;
	    }
    }
}
