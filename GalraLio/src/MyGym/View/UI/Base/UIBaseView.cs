/*
 * Base behaviour for UI windows, where Show(bool) does not change visibility itself but calls the
 * OnShow_WndManager or OnHide_WndManager delegate, and on show also resets the scale to zero and
 * tweens it back to one. The GameObject is switched on or off only in ShowHideInternal, which then
 * runs OnShow or OnHide to fire the content-update delegate, the internal callback and the
 * inspector UnityEvent, in that order. The close button bound in Awake and the ButtonInputHandler
 * hooked in Start both close through HideByUserClick, while a cancel event goes straight to Hide.
 * Static helpers instantiate prefabs and set their generic-view alias, and scroll helpers move the
 * first child ScrollRect.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using GalraLio.MyGym.View.Actions;
using Debug=UnityEngine.Debug;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Base
{
    [DisallowMultipleComponent]
    public abstract class UIBaseView : UIGenericMonoBehaviour, ICancelHandler, IWindowTypeProvider
    {
        /// <summary>
        /// Static cache shared by every UIBaseView instance and filled lazily by the guiRoot
        /// getter. Unity's overloaded null check makes a destroyed GUIRoot count as null, so it is
        /// looked up again.
        /// </summary>
        private static GUIRoot guiRoot_;

        protected UIBaseView()
        {
        }

        public abstract WindowTypes Type { get; }

        public bool isModal;

        /// <summary>
        /// if window is opened and this is true, guitopbar will be hidden
        /// </summary>
        public bool hideOverhead;

        /// <summary>
        /// Raised only from ShowByCityClick; with no subscribers nothing happens.
        /// </summary>
        public event Action onShowByCityClick;

        public UnityEvent OnShowHandler;
        public UnityEvent OnHideHandler;

        /// <summary>
        /// if not bind close button by key 'btnClose', set autoBindCloseButton to FALSE
        /// </summary>
        public bool autoBindCloseButton = true;

        /// <summary>
        /// Callback for WindowManager on window show
        /// </summary>
        public Action OnShow_WndManager;
        /// <summary>
        /// Callback for WindowManager on window hide
        /// </summary>
        public Action OnHide_WndManager;

        /// <summary>
        /// Internal callback on window show
        /// </summary>
        public Action OnShow_Callback;
        /// <summary>
        /// Internal callback on window hide
        /// </summary>
        public Action OnHide_Callback;

        /// <summary>
        /// Runs first in OnShow, before OnShow_Callback and OnShowHandler, so content is refreshed
        /// before the other show listeners run.
        /// </summary>
        public Action OnUpdateContentOnShow_Callback;

        /// <summary>
        /// Invoked only by HideByUserClick, before Hide, so plain Hide calls and OnCancel do not
        /// trigger it.
        /// </summary>
        public Action OnClosedByUserClick_Callback;

        /// <summary>
        /// When false, the ButtonInputHandler listener added in Start does nothing; the close
        /// button bound in BindCloseButton is not affected.
        /// </summary>
        [HideInInspector]
        public bool enableProcessButtonHandles = true;

        /// <summary>
        /// Uses activeSelf, so it can be true while a parent object is inactive.
        /// </summary>
        public bool isVisible
        {
            get { return gameObject.activeSelf; }
        }

        private GUIRoot guiRoot
        {
            get
            {
                if (guiRoot_ != null)
                {
                    return guiRoot_;
                }
                // Precondition: a scene object named "_GUIRoot" carrying a GUIRoot component;
                // without one, GetComponent is called on null and throws NullReferenceException.
                guiRoot_ = GameObject.Find("_GUIRoot").GetComponent<GUIRoot>();
                return guiRoot_;
            }
        }

        public void PreventWindowClose(bool prevent)
        {
            guiRoot.windows.PreventWindowClose(prevent);
        }

        /// <summary>
        /// Subclasses that override Awake must call base.Awake() or the close button is never
        /// bound.
        /// </summary>
        protected virtual void Awake()
        {
            if (autoBindCloseButton)
            {
                BindCloseButton();
            }
        }

        protected virtual void Start()
        {
            ButtonInputHandler handler = GetComponent<ButtonInputHandler>();
            if (handler)
            {
                handler.onButtonUp.AddListener(() =>
                {
                    if (enableProcessButtonHandles)
                    {
                        HideByUserClick();
                    }
                });
            }
        }

        public void ShowByCityClick()
        {
            if (onShowByCityClick != null)
            {
                onShowByCityClick();
            }
        }

        /// <summary>
        /// Show window
        /// </summary>
        public void Show()
        {
            Show(true);
        }

        /// <summary>
        /// Show or hide window
        /// </summary>
        public virtual void Show(bool show)
        {
            if (show)
            {
                // The manager delegate is expected to do the actual showing; if it is missing, an
                // error is logged but the scale tween below still runs.
                if (OnShow_WndManager != null)
                    OnShow_WndManager();
                else
                    Debug.LogError("WindowManager : onShow == null");

                RectTransform rt = gameObject.GetComponent<RectTransform>();
                // Scale is zeroed first so the window grows from nothing. The tween type comes
                // from the Window component when it sets one, otherwise from GUIRoot; an undefined
                // result gives duration 0f, e.g. no Window component and windowOpeningType
                // undefined gives an instant jump to Vector3.one.
                rt.localScale = Vector3.zero;
                var window = GetComponent<Window>();
                LeanTweenType tweenType;
                if (window == null || window.TweenType == LeanTweenType.undefined)
                {
                    tweenType = guiRoot.windowOpeningType;
                }
                else
                {
                    tweenType = window.TweenType;
                }
                LeanTween.scale(rt, Vector3.one, tweenType != LeanTweenType.undefined ? guiRoot.windowOpeningTime : 0f)
                    .setEase(tweenType);
            }
            else
            {
                if (OnHide_WndManager != null)
                    OnHide_WndManager();
                else
                    Debug.LogError("WindowManager : onHide == null");
            }
        }

        public void ShowHideInternal(bool show)
        {
            // The local variable shadows the isVisible property. OnShow or OnHide runs only on a
            // real state change, so showing an already active window does not fire the show
            // callbacks again.
            bool isVisible = gameObject.activeSelf;
            if (isVisible != show)
            {
                gameObject.SetActive(show);
                if (show)
                {
                    OnShow();
                }
                else
                {
                    OnHide();
                }
            }
        }

        public void Hide()
        {
            Show(false);
        }

        public void HideByUserClick()
        {
            if (OnClosedByUserClick_Callback != null)
            {
                OnClosedByUserClick_Callback();
            }
            Hide();
        }

        protected void BindCloseButton()
        {
            // A child named "BtnClose" takes precedence and must carry a Button. Otherwise the
            // generic-view item "btnClose" is used, and if neither exists no close binding is
            // made.
            Transform btnClose = transform.Find("BtnClose");
            // default button close
            if (btnClose != null)
            {
                UnityEngine.UI.Button button = btnClose.GetComponent<UnityEngine.UI.Button>();
                button.onClick.AddListener(HideByUserClick);
            }
            // button close with generic view
            else if (genericView != null && genericView.itemsDic.ContainsKey("btnClose"))
            {
                genericView.SetButtonCallback("btnClose", HideByUserClick);
            }
        }
                
        /// <summary>
        /// Subclasses overriding this must call base so the delegates and OnShowHandler still fire.
        /// </summary>
        protected virtual void OnShow()
        {
            if (OnUpdateContentOnShow_Callback != null)
            {
                OnUpdateContentOnShow_Callback();
            }

            // raise internal on show event
            if (OnShow_Callback != null)
            {
                OnShow_Callback();
            }

            if (OnShowHandler != null)
            {
                OnShowHandler.Invoke();
            }
        }

        protected virtual void OnHide()
        {
            if (OnHide_Callback != null)
            {
                OnHide_Callback();
            }

            if (OnHideHandler != null)
            {
                OnHideHandler.Invoke();
            }
        }

        public static GameObject InstantiatePrefab(GameObject prefab, Transform parent, string name, float scale = 1.0f)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab);
            // worldPositionStays false keeps the prefab's local layout relative to the new parent.
            // The scale then overrides the prefab's own scale, e.g. scale 0.5 gives (0.5, 0.5,
            // 0.5).
            go.transform.SetParent(parent, false);
            go.transform.localScale = Vector3.one*scale;
            go.name = name;
            return go;
        }

        public static T InstantiatePrefab<T>(GameObject prefab, Transform parent, string name, float scale = 1.0f)
        {
            if (prefab == null)
            {
                UnityEngine.Debug.LogErrorFormat("UIBaseView : can't instantiate prefab '{1}' on parent '{0}'.", parent.name, name);
            }
            var go = InstantiatePrefab(prefab, parent, name, scale);
            // The alias is set to the instance name on both UIGenericView and UIGenericViewItem,
            // if present, so generic lookups use that name. T is read from the root object only.
            var view = go.GetComponent<UIGenericView>();
            if (view != null)
                view.alias = name;
            var viewItem = go.GetComponent<UIGenericViewItem>();
            if (viewItem != null)
                viewItem.alias = name;
            return go.GetComponent<T>();
        }

        /// <summary>
        /// Cancel goes through Hide rather than HideByUserClick, so OnClosedByUserClick_Callback is
        /// not raised.
        /// </summary>
        void ICancelHandler.OnCancel(BaseEventData eventData)
        {
            Debug.Log("OnCancel");
            Hide();
        }

        public void CenterScrollToItem(RectTransform item)
        {
            UnityEngine.UI.ScrollRect sr = GetComponentInChildren<UnityEngine.UI.ScrollRect>();
            if (sr)
            {
                RectTransform maskRect = sr.transform as RectTransform;
                // Worked example: with 10 content children, itemHeight = 1/10/1.15 ≈ 0.087. For
                // sibling index 3, anchoredPosition.y -300 and anchorMin.y 0, the value goes 300,
                // 300.3, 0.3003, then 1 - 0.3003 + 0.087 ≈ 0.787 after clamping.
                float itemHeight = 1f / sr.content.transform.childCount / 1.15f;
                float normalizedPos = maskRect.anchorMin.y - item.anchoredPosition.y;
                normalizedPos += (float)item.transform.GetSiblingIndex() / sr.content.transform.childCount;
                normalizedPos /= 1000f;
                normalizedPos = Mathf.Clamp01(1f - normalizedPos + itemHeight);
                ScrollToNormalizedPos(normalizedPos);
            }
        }

        /// <summary>
        /// Looks the ScrollRect up again on its own. A rect that is both vertical and horizontal
        /// has only its vertical position set.
        /// </summary>
        private void ScrollToNormalizedPos(float normalizedPosition)
        {
            UnityEngine.UI.ScrollRect sr = GetComponentInChildren<UnityEngine.UI.ScrollRect>();
            if (sr == null)
            {
                Debug.LogError("ScrollToNormalizedPos : no ScrollRect found");
                return;
            }
            if (sr.vertical)
            {
                sr.verticalNormalizedPosition = normalizedPosition;
            }
            else
            {
                sr.horizontalNormalizedPosition = normalizedPosition;
            }
        }

        protected Transform DefaultItemsRoot()
        {
            // The generic-view "items" transform is preferred. The fallback path Items/Scroll
            // View/Viewport/Content must exist in full, because each Find result is used without a
            // null check.
            if (genericView != null)
            {
                Transform scrollRoot = genericView.GetTransform("items", true);
                if (scrollRoot != null)
                {
                    return scrollRoot;
                }
            }
            return transform.Find("Items").Find("Scroll View").Find("Viewport").Find("Content");
        }
    }
}
