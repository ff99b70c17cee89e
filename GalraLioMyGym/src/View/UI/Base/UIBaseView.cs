/*
 * Provides the base for standalone UI windows plus a few list and tooltip helpers. A UIBaseView is
 * shown in two stages. Show(true) calls the window-manager hook and plays a scale-in tween.
 * ShowHideInternal activates or deactivates the GameObject and runs OnShow or OnHide, which fire
 * the content-update, business and UnityEvent callbacks in turn. BtnClose buttons, an attached
 * ButtonInputHandler and the Cancel event all end in Hide, i.e. Show(false), which only calls
 * OnHide_WndManager. UIGenericMonoBehaviour lazily binds the component's UIGenericView, which
 * every subclass here uses to reach child elements by alias.
 */
using GalraLio;
using GalraLio.MyGym.View.UI.Windows.General;
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
  /// <summary>
  /// 独立界面基类
  /// </summary>
  [DisallowMultipleComponent]
  public abstract class UIBaseView : UIGenericMonoBehaviour, ICancelHandler, IWindowTypeProvider
  {
    /************************************************************************/
    /*                            公开字段                                  */
    /************************************************************************/ 
    public bool autoBindCloseButton = true;
    public bool isModal;
    public bool hideOverhead;
    /// <summary>
    /// Inspector events fired last in OnShow and OnHide, after the matching Action callbacks.
    /// </summary>
    public UnityEvent OnShowHandler;
    public UnityEvent OnHideHandler;

    /// <summary>
    /// 将UI分配给一个上层管理器的时响应的回调函数
    /// </summary>
    public Action OnShow_WndManager;
    /// <summary>
    /// 将UI交由上层管理器回收的时候响应的回调函数
    /// </summary>
    public Action OnHide_WndManager;
    /// <summary>
    /// 显示界面时, 通知业务上的回调函数
    /// </summary>
    public Action OnShow_Callback;
    /// <summary>
    /// 收起(隐藏)界面时, 通知业务上的回调
    /// </summary>
    public Action OnHide_Callback;

    /// <summary>
    /// 界面显示回调之前的业务预处理
    /// </summary>
    public Action OnUpdateContentOnShow_Callback;
    /// <summary>
    /// 回调: 用户点击界面上关闭界面的按钮后
    /// </summary>
    public Action OnClosedByUserClick_Callback;

    /// <summary>
    /// Gates only the ButtonInputHandler listener added in Start. BtnClose buttons and the Cancel
    /// event still close the view when this is false.
    /// </summary>
    [HideInInspector] public bool enableProcessButtonHandles = true;

    /// <summary>
    /// Gets what to do with this window automatically in the <see cref="WindowManager"/> when calling <see cref="UIBaseView.Hide"/> on this window.
    /// </summary>
    public abstract WindowType Type { get; }
      
    public virtual bool CloseAllOnHide { get { return true; } }
    public virtual bool CloseAllOnShow { get { return true; } }

    /// <summary>
    /// Found once by searching the scene for an object named "_GUIRoot", then cached in the static
    /// field so every view shares it. Unity's null check on a destroyed object makes the next
    /// access search again.
    /// </summary>
    protected GUIRoot guiRoot { get { return guiRoot_ != null ? guiRoot_ : guiRoot_ = GameObject.Find("_GUIRoot").GetComponent<GUIRoot>(); }}

    public bool isVisible { get { return gameObject.activeSelf; } }

    private static GUIRoot guiRoot_ = null;

    /// <summary>
    /// Forwards to the shared GUIRoot's window collection and stores nothing on this view.
    /// </summary>
    public void PreventWindowClose(bool prevent)
    {
      guiRoot.windows.PreventWindowClose(prevent);
    }

    /// <summary>
    /// The close-button binding reads genericView, so that property is first resolved here.
    /// Subclasses that replace Awake must call base.Awake to keep the binding.
    /// </summary>
    protected virtual void Awake()
    {
      if (this.autoBindCloseButton)
      {
        BindCloseButton();
      }
    }

    protected virtual void Start()
    {
      // Optional component: when it is present, releasing a press on it counts as a background
      // click and closes the view.
      var btnInputHandler = this.GetComponent<View.Actions.ButtonInputHandler>();
      if (btnInputHandler)
        btnInputHandler.onButtonUp.AddListener(() =>
        {
          if (!this.enableProcessButtonHandles)
            return;
          OnBackgroundClick();
        });
    }

    public event Action onShowByCityClick;

    [UsedImplicitly]
    public void ShowByCityClick()
    {
      if(onShowByCityClick != null)
        onShowByCityClick();
    }

    public void Show()
    {
      this.Show(true);
    }

    /// <summary>
    /// Show(true) does not activate the GameObject. It calls OnShow_WndManager, collapses the
    /// RectTransform to zero scale and tweens it back to one. Hide passes false, which only calls
    /// OnHide_WndManager.
    /// </summary>
    public virtual void Show(bool show)
    {
      Debug.Log($"Show {show}");
      if (show)
      {
        if (OnShow_WndManager != null)
          OnShow_WndManager.Invoke();

        RectTransform rt = gameObject.GetComponent<RectTransform>();
        rt.localScale = Vector3.zero;

        // A Window component with a TweenType set overrides GUIRoot.windowOpeningType.
        // LeanTweenType.notUsed gives a zero duration, so the view snaps to full scale; any other
        // type takes GUIRoot.windowOpeningTime.
        var window = GetComponent<Window>();
        LeanTweenType tweenType = 
          (window == null || window.TweenType == null) ?
          this.guiRoot.windowOpeningType : 
          window.TweenType.Value;

        var time = tweenType == LeanTweenType.notUsed ? 0 :
          guiRoot.windowOpeningTime;
        LeanTween.scale(rt, Vector3.one, time).setEase(tweenType);
      }
      else
      {
        if (OnHide_WndManager != null)
          OnHide_WndManager();
      }
    }

    /// <summary>
    /// Returns early when the active state already matches, so OnShow and OnHide fire once per real
    /// change. The object is activated before OnShow runs and deactivated before OnHide runs.
    /// </summary>
    public void ShowHideInternal(bool show)
    {
      var isShow = gameObject.activeSelf;
      if (isShow == show)
        return;
      
      gameObject.SetActive(show);
      if(show)
        OnShow();
      else
        OnHide();
    }

    public void Hide()
    {
      Show(false);
    }

    /// <summary>
    /// Path for user-initiated closes: OnClosedByUserClick_Callback runs before Hide.
    /// </summary>
    public virtual void OnBackgroundClick()
    {
      Debug.Log("Background click!");

      if (OnClosedByUserClick_Callback != null)
      {
				   OnClosedByUserClick_Callback();
      }

      Hide();
    }

    /// <summary>
    /// Every descendant named "BtnClose", at any depth, is wired to OnBackgroundClick and is
    /// expected to carry a Button. A generic-view item aliased "btnClose" is wired to the same
    /// handler.
    /// </summary>
    protected void BindCloseButton()
    {
      var btnCloseArr = this.transform.FindDeepChilds("BtnClose");
      foreach (var child in btnCloseArr)
      {
        var btnClose = child.GetComponent<Button>();
        btnClose.onClick.AddListener(OnBackgroundClick);
      }

      if (this.genericView != null)
      {
        if (genericView.itemsDic.ContainsKey("btnClose"))
        {
          genericView.SetButtonCallback("btnClose", this.OnBackgroundClick);
        }
      }
    }

    /// <summary>
    /// Order seen by subscribers: content pre-processing first, then the business callback, then
    /// the inspector UnityEvent.
    /// </summary>
    protected virtual void OnShow()
    {
      if (OnUpdateContentOnShow_Callback != null)
      {
        OnUpdateContentOnShow_Callback();
      }

      if (this.OnShow_Callback != null)
      {
        this.OnShow_Callback();
      }

      this.OnShowHandler?.Invoke();    
    }

    protected virtual void OnHide()
    {
      if (this.OnHide_Callback != null)
      {
        this.OnHide_Callback.Invoke();
      }
      this.OnHideHandler?.Invoke();
    }

    /// <summary>
    /// Cancel closes through Hide directly and, unlike the close buttons, skips
    /// OnClosedByUserClick_Callback.
    /// </summary>
    void ICancelHandler.OnCancel(BaseEventData eventData)
    {
      Debug.Log("OnCancel");
      Hide();
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the prefab's local layout under the new
    /// parent. The scale argument then overwrites local scale uniformly, and the clone is renamed
    /// so name-based lookups find it.
    /// </summary>
    public static GameObject InstantiatePrefab(GameObject prefab, Transform parent, string name, float scale = 1)
    {
      var clone = UnityEngine.Object.Instantiate(prefab);
      clone.transform.SetParent(parent, false);
      clone.transform.localScale = Vector3.one * scale;
      clone.name = name;
      return clone;
    }

    /// <summary>
    /// Also copies name into the alias of a UIGenericView or UIGenericViewItem on the clone root,
    /// so generic-view lookups by alias match the object name. Returns the clone's T component.
    /// </summary>
    public static T InstantiatePrefab<T>(GameObject prefab, Transform parent, string name, float scale = 1)
    {
      if (prefab == null)
      {
        Debug.LogErrorFormat("UIBaseView : can't instantiate prefab '{1}' on parent '{0}'.", parent.name, name);
      }
      var clone = InstantiatePrefab(prefab, parent, name, scale);

      var genericView = clone.GetComponent<UIGenericView>();
      if (genericView != null) genericView.alias = name;

      var gvItem = clone.GetComponent<UIGenericViewItem>();
      if (gvItem != null) gvItem.alias = name;

      return clone.GetComponent<T>();
    }

    public void CenterScrollToItem(RectTransform item)
    {
      var scroll = GetComponentInChildren<ScrollRect>();
      if (scroll)
      {
        var root = (scroll.transform as RectTransform);
        // Example: with 10 children, itemHeight is 1/10/1.15, about 0.087.
        var itemHeight = 1f / scroll.content.transform.childCount / 1.15f;
        // Worked example: anchorMin.y 0, anchoredPosition.y -200 and sibling index 5 of 10 give
        // (200 + 0.5) / 1000 = 0.2005. With itemHeight 0.087 that becomes 1 - 0.2005 + 0.087 =
        // 0.8865, inside the 0..1 clamp.
        var normPos = root.anchorMin.y - item.anchoredPosition.y;
        normPos += (float)item.transform.GetSiblingIndex() / scroll.content.transform.childCount;
        normPos /= 1000;
        normPos = Mathf.Clamp01(1 - normPos + itemHeight);
        ScrollToNormalizedPos(normPos);
      }
    }

    /// <summary>
    /// Looks up the first ScrollRect in children again. A vertical scroll takes the value even when
    /// horizontal scrolling is also enabled.
    /// </summary>
    private void ScrollToNormalizedPos(float normalizedPosition)
    {
      var scroll = GetComponentInChildren<ScrollRect>();
      if (scroll == null)
      {
        Debug.LogError("ScrollToNormalizedPos : no ScrollRect found");
        return;
      }
      if (scroll.vertical)
        scroll.verticalNormalizedPosition = normalizedPosition;
      else
        scroll.horizontalNormalizedPosition = normalizedPosition;
    }

    /// <summary>
    /// Prefers the generic-view item "items"; otherwise it walks the fixed child path Items/Scroll
    /// View/Viewport/Content.
    /// </summary>
    protected Transform DefaultItemsRoot()
    {
      if (genericView != null)
      {
        var root = genericView.GetTransform("items", true);
        if (root != null)
          return root;
      }

      return transform.Find("Items").Find("Scroll View").Find("Viewport").Find("Content");
    }
  }


  /// <summary>
  /// 各系统用户组件的基类
  /// </summary>
  public abstract class UIGenericMonoBehaviour : MonoBehaviour
  {
    private UIGenericView _genericView;

    /// <summary>
    /// Fetched lazily from the same GameObject and initialised once, then cached. A child passes
    /// the transform of the nearest UIGenericView above it, or null if there is none; an object
    /// with no parent passes its own transform.
    /// </summary>
    public UIGenericView genericView
    {
      get
      {
        if (_genericView != null)
          return _genericView;
        _genericView = GetComponent<UIGenericView>();
        if (_genericView != null)
        {
          _genericView.Init(_genericView.transform.parent != null ? 
            _genericView.transform.parent.GetComponentInParent<UIGenericView>()?.transform : _genericView.transform);
        }
        return _genericView;
      }
    }
  }

  public class UIViewSubList<T> : UIViewList<T> where T : UIBaseViewListItem
  {}

  /// <summary>
  /// Each alias in tabsGenericAliases names a toggle. Turning a toggle on records its index in
  /// activeTab and fires onTabSwitchedCallback; turning one off is ignored.
  /// </summary>
  public abstract class UITabControlledList<T> : UIBaseViewList<T> where T : UIBaseViewListItem
  {
    public delegate void OnTabSwitchAction(int tabIndex);

    public string[] tabsGenericAliases;
    public OnTabSwitchAction onTabSwitchedCallback;

    public int activeTab { get; private set; }

    protected override void Awake()
    {
      base.Awake();

      foreach (var tabAlias in tabsGenericAliases)
      {
        genericView.SetToggleCallback(tabAlias, (state) => { if(state) OnTabSwitched(tabAlias); });
      }
    }

    /// <summary>
    /// The linear scan keeps the last matching index, and an alias not in the array yields -1.
    /// </summary>
    private void OnTabSwitched(string tabAlias)
    {
      var tabIndex = -1;
      for (int i = 0; i < tabsGenericAliases.Length; i++)
      {
        if (tabsGenericAliases[i] == tabAlias)
          tabIndex = i;
      }
      activeTab = tabIndex;

      if (onTabSwitchedCallback != null)
        onTabSwitchedCallback(tabIndex);
    }

    /// <summary>
    /// Does not set activeTab itself; only the toggle callback registered in Awake updates it.
    /// tabIndex must be within tabsGenericAliases.
    /// </summary>
    public void SwitchTab(int tabIndex)
    {
      genericView.SetToggelOn(tabsGenericAliases[tabIndex], true);
    }
  }

  /// <summary>
  /// Both overloads add the list component to listRoot's own GameObject, set its item prefab and
  /// root, and return it. The path overload loads the prefab through Resources.Load, which yields
  /// null for a missing path.
  /// </summary>
  public static class UIViewSubListFactory<TList, TItem> where TList : UIViewSubList<TItem> where TItem : UIBaseViewListItem
  {
    public static TList CreateUiList(Transform listRoot, string itemPrefabPath)
    {
      var host = listRoot.gameObject;
      var uiList = host.AddComponent<TList>();
      uiList.itemPrefab = Resources.Load<GameObject>(itemPrefabPath);
      uiList.setRoot(listRoot);
      return uiList;
    }

    public static TList CreateUiList(Transform listRoot, GameObject itemPrefab)
    {
      var host = listRoot.gameObject;
      var uiList = host.AddComponent<TList>();
      uiList.itemPrefab = itemPrefab;
      uiList.setRoot(listRoot);
      return uiList;
    }
  }

  /// <summary>
  /// Pressing shows the shared tooltip from GUIRoot.instance with this button's title, description
  /// and delay; releasing hides it. customTransform, when set, is used as the anchor instead of the
  /// button itself.
  /// </summary>
  public class UIHintBehaviour : Button
  {
    public string title = string.Empty;
    public string desc = string.Empty;
    public float delay = -1;
    public RectTransform customTransform;
    public TooltipView view { get { return GUIRoot.instance.tooltip; } }

    public override void OnPointerDown(PointerEventData eventData)
    {
      base.OnPointerDown(eventData);
      Show();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
      base.OnPointerUp(eventData);
      view.Hide();
    }

    public void Show(bool dynamicMagnet = false)
    {
      view.title = this.title;
      view.description = this.desc;
      view.delay = delay;
      view.Show(customTransform != null ? customTransform : this.transform as RectTransform, dynamicMagnet);
    }
  }
}
