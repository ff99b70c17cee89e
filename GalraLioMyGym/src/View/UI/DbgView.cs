/*
 * A debug panel that lets a developer tune camera gestures, flip debug flags, grant money, start a
 * new day, pick a language and delete the save. Awake finds controls through genericView aliases
 * and wires buttons, tabs, notification sliders and the language dropdown. Start fills the camera
 * fields from the main camera's CameraController, hides the panel and then runs injection. Each
 * later opening only runs OnEnable, which re-syncs toggles from LocalDebugData and DebugHacks and
 * subscribes their handlers; OnDisable unsubscribes most of them and resets the drag offset.
 * Actions that touch game state go out through the onHide, onAddMoneyEvent and
 * onPerformSaveGameDelete events.
 */
using System;
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = GalraLio.Debug;
using Screen = UnityEngine.Screen;

namespace GalraLio.MyGym.View.UI
{
    
/// <summary>
/// The drag interfaces let the panel slide vertically, clamped to its own height; see OnDrag.
/// </summary>
public class DbgView : UIGenericMonoBehaviour, IDragHandler, IBeginDragHandler
{
    /// <summary>
    /// These serialized camera fields show values formatted with "F3" and are wired in InitControls
    /// only when the main camera has a CameraController.
    /// </summary>
    [Header("Controls")]
    [SerializeField] [EditorAssigned]
    [Header("Move")]
    private InputField _twistThreshold; 

    [SerializeField] [EditorAssigned]
    private InputField _pinchThreshold;

    [SerializeField] [EditorAssigned]
    private InputField _moveMultiplier;

    /// <summary>
    /// InitControls sets this slider's range to 1 to 25 before loading the current smoothness.
    /// </summary>
    [SerializeField] [EditorAssigned]
    private Slider _smoothness;

    [SerializeField] [EditorAssigned]
    private InputField _moveThreshold;

    [Header("Zoom")]
    [SerializeField] [EditorAssigned]
    private InputField _zoomMultiplier;

    [Header("Rotation")]
    [SerializeField] [EditorAssigned]
    private InputField _rotationSpeed;
    
    [Header("Sportsmen")]
    [SerializeField] [EditorAssigned]
    private Toggle shortSportsmenExercises;
    
    /// <summary>
    /// Filled by the injector call at the end of Start, so these stay null until the panel's first
    /// Start has run.
    /// </summary>
    [Inject] public NewDayStarted NewDayStarted { get; set; }
    [Inject] public DebugSettings DebugSettings { get; set; }
    public event Action onHide;
    /// <summary>
    /// Raised with (coins, fitBucks) from the two input fields, and only when at least one of them
    /// is above zero.
    /// </summary>
    public event Action<int, int> onAddMoneyEvent;
    /// <summary>
    /// Raised on the second click of the delete button, carrying the state of
    /// toggleDelteFromServer.
    /// </summary>
    public event Action<bool> onPerformSaveGameDelete;
    public Button btnDeleteSave { get; private set; }

    /// <summary>
    /// Write-only: each assignment registers the given action as the click callback of the button
    /// with that alias.
    /// </summary>
    public Action OnDropAchievementsCallback
    {
        set { genericView.SetButtonCallback("btnDropAchievements", value); }
    }

    public Action OnSyncAchievementsCallback
    {
        set { genericView.SetButtonCallback("btnSyncAchievements", value); }
    }

    public Button btnZeroMoney { get; private set; }

    public Button btnNewDay { get; private set; }

    public Button btnOneMinuteLeft { get; private set; }

    public Button btnAddExpToLevel { get; private set; }
    public Button btnPushTest { get; private set; }
    public Button btnSkipLaneQuest { get; private set; }
    /// <summary>
    /// Tint for the delete button while deletion is armed, meaning the next click really deletes.
    /// </summary>
    public Color deleteSaveEnabledColor = Color.green;

    public Button btnRateUs { get; private set; } 

    public Button btnMoarMoney { get; private set; }

    public IncDecControl profileLvl { get; private set; }

    public IncDecControl resources { get; private set; }

    public Toggle toggleSave { get; private set; }
    public Toggle toggleDelteFromServer { get; private set; }
    public Toggle toggleTutorial { get; private set; }
    public Toggle togglePromos { get; private set; }
    public Toggle toggleUseAnyEquipment { get; private set; }
    public Toggle fastEquipmentBreakage { get; private set; }

    public Dropdown resourceTypeSelector { get; private set; }

    public InputField inputAddCoins { get; private set; }
    public InputField inputAddFitBucks { get; private set; }

    public Text adTimerLeft { get; private set; }

    public Text dpiText { get; private set; }

    /// <summary>
    /// Set in Awake, so if several panels exist the last one to wake is kept.
    /// </summary>
    public static DbgView instance { get; private set; }


    /// <summary>
    /// True after the first delete click; OnEnable clears it and restores deleteSaveOriginalColor.
    /// </summary>
    private bool deleteSaveTried = false;
    private Color deleteSaveOriginalColor;
    private RectTransform rectTransform;

    /// <summary>
    /// Sets how far the panel may be dragged down. With a rect height of 600 and this margin of 50,
    /// y is clamped to the range -550 to 0.
    /// </summary>
    public float dragLimitMargin = 50f;
    /// <summary>
    /// Anchored y recorded when a drag begins; OnDisable resets it to zero along with the position.
    /// </summary>
    private float dragStartPos = 0f;

    /// <summary>
    /// Looked up through genericView on every access, not cached.
    /// </summary>
    public Button resetNotificationsToDefault => genericView.GetComponent<Button>("resetNotificationsToDefaultBtn");

    /// <summary>
    /// These notification panel transforms are resolved on each access; Awake uses them to link
    /// each slider to its value label.
    /// </summary>
    private Transform dailyQuestNotificationTransform => genericView.GetTransform("notificationPanel_dailyQuestNotification");
    private Transform equipAssemblyNotificationTransform => genericView.GetTransform("notificationPanel_equipAssemblyNotification");
    private Transform visitorFinishExerciseNotificationTransform => genericView.GetTransform("notificationPanel_visitorFininshExerciseNotification");
    private Transform resourceCooldownFinishNotificationTransform => genericView.GetTransform("notificationPanel_resourceCooldownFinishNotification");
    private Transform laneQuestCooldownFinishNotificationTransform => genericView.GetTransform("notificationPanel_laneQuestCooldownFinishNotification");
    private Transform laneQuestPrepareFinishNotificationTransform => genericView.GetTransform("notificationPanel_laneQuestPrepareFinishNotification");
    private Transform sportsmanFinishExerciseNotificationTransform => genericView.GetTransform("notificationPanel_sportsmanFinishExerciseNotification");
    private Transform dailyActiveNotificationTransform => genericView.GetTransform("notificationPanel_dailyActiveNotification");

    public GUIRoot gui => GetGUI();

    private GUIRoot _gui;

    /// <summary>
    /// Caches the GUIRoot found from the "_GUIRoot" string; a null result is not cached, so the
    /// lookup repeats on the next call.
    /// </summary>
    private GUIRoot GetGUI()
    {
        if (_gui != null) return _gui;
        _gui = "_GUIRoot".FindComponent<GUIRoot>();
        return _gui;
    }

    void Awake()
    {
        instance = this;
        rectTransform = GetComponent<RectTransform>();
        
        // Closing only deactivates the panel, which runs OnDisable, and then notifies onHide
        // listeners.
        genericView.SetButtonCallback("btnClose", () =>
        {
            gameObject.SetActive(false);
            if (onHide != null)
                onHide();
        });
        
        // Setup tabs
        var tabToggles = genericView.GetTransform("tabsView").GetComponentsInChildren<Toggle>();
        // Each toggle under "tabsView" shows or hides the tab whose alias is "tab_" plus the
        // toggle's object name, e.g. a toggle named "Camera" drives "tab_Camera".
        for (int i = 0; i < tabToggles.Length; i++)
        {
            var toggle = tabToggles[i];
            toggle.onValueChanged.AddListener(isOn =>
            {
                // The alias is built when the toggle changes, so a missing tab is only reported at
                // that moment, and switching is skipped.
                var tabName = "tab_" + toggle.gameObject.name;
                var tabTransform = genericView.GetTransform(tabName);
                if (tabTransform == null)
                {
                    Debug.LogErrorFormat("Can't find dbg tab with generic item alias '{0}', skip dbg tabs switching...", tabName);
                    return;
                }
                tabTransform.gameObject.SetActive(isOn);
            });
        }

        btnDeleteSave = genericView.GetComponent<Button>("BtnDeleteSave");
        btnDeleteSave.onClick.AddListener(OnDeleteClick);
        btnAddExpToLevel = genericView.GetComponent<Button>("BtnAddExpToLevel");
        // Captured before any tint is applied, so OnEnable can undo the armed colour.
        deleteSaveOriginalColor = btnDeleteSave.targetGraphic.color;

        // Despite its alias, this button only requests and logs the Firebase instance ID token.
        genericView.SetButtonCallback("BtnShowPromo", () =>
        {
            GetInstanceIdStuff();
        });

        btnMoarMoney = genericView.GetComponent<Button>("BtnMoarMoney");
        btnMoarMoney.onClick.AddListener(OnMoarMoneyClick);
        
        btnZeroMoney = genericView.GetComponent<Button>("BtnZeroMoney");
        
        btnNewDay = genericView.GetComponent<Button>("BtnNewDay");
        btnNewDay.onClick.AddListener(OnNewDayClick);
        
        btnOneMinuteLeft = genericView.GetComponent<Button>("BtnOneMinute");
        btnOneMinuteLeft.onClick.AddListener(OneMinuteLeft);

        btnPushTest = genericView.GetComponent<Button>("PushTest");

        btnSkipLaneQuest = genericView.GetComponent<Button>("btnSkipLaneQuest");
        
        btnRateUs = genericView.GetComponent<Button>("RateUs");
        
        toggleUseAnyEquipment = transform.GetComponentInChild<Toggle>("ToggleUseAnyEquipment");
        fastEquipmentBreakage = transform.GetComponentInChild<Toggle>("ToggleFastEquipmentBreakage");
        // These toggles are found by child name under this transform, not through genericView
        // aliases.
        toggleSave = transform.GetComponentInChild<Toggle>("ToggleNoSave");
        toggleDelteFromServer = transform.GetComponentInChild<Toggle>("ToggleRemoveFromServer");
        toggleTutorial = transform.GetComponentInChild<Toggle>("ToggleNoTutorial");
        togglePromos = transform.GetComponentInChild<Toggle>("TogglePromos");

        profileLvl = genericView.GetComponent<IncDecControl>("ProfileLvl");

        resources = genericView.GetComponent<IncDecControl>("Resources");

        resourceTypeSelector = genericView.GetComponent<Dropdown>("ResourceTypeSelector");

        inputAddCoins = genericView.GetComponent<InputField>("AddCoins");
        inputAddFitBucks = genericView.GetComponent<InputField>("AddFitBucks");

        adTimerLeft = genericView.GetComponent<Text>("AdTimeLeft");
        
        dpiText = genericView.GetComponent<Text>("Dpi");
        // Written once in Awake, so it shows the DPI and coefficient at startup only.
        dpiText.text = string.Format("Dpi: {0}, koef: {1}", Screen.dpi, TouchHelper.GetDpiCoef());

        // Each notification slider writes its value into the "DenominatorValue" text of its own
        // panel; moving a slider to 3 shows "3". The Find and GetComponent calls repeat on every
        // change.
        dailyQuestNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => dailyQuestNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        equipAssemblyNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => equipAssemblyNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        visitorFinishExerciseNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => visitorFinishExerciseNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        resourceCooldownFinishNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => resourceCooldownFinishNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        laneQuestCooldownFinishNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => laneQuestCooldownFinishNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        laneQuestPrepareFinishNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => laneQuestPrepareFinishNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        sportsmanFinishExerciseNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => sportsmanFinishExerciseNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        dailyActiveNotificationTransform.GetComponentInChildren<Slider>().onValueChanged.AddListener((float v) => dailyActiveNotificationTransform.Find("DenominatorValue").GetComponent<Text>().text = v.ToString());
        
        InitLanguagesPanel();
    }

    private void GetInstanceIdStuff()
    {
        Debug.Log("Sending request for instance ID");

        // The continuation is scheduled on the caller's synchronization context, so the logging
        // runs back on the thread that clicked, Unity's main thread.
        Firebase.InstanceId.FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(task =>
        {
            // Only a completed, non-cancelled and non-faulted task counts as success; every other
            // outcome logs the cancel and fault flags plus the task's exception.
            if (!task.IsCanceled && !task.IsFaulted && task.IsCompleted)
            {
                Debug.Log(String.Format("Instance ID Token {0}",task.Result));
            }
            else
            {
                Debug.Log(String.Format("Shit's fucked up yo..., canceled: {0}, failed: {1}", task.IsCanceled, task.IsFaulted));
                Debug.LogException(task.Exception);
            }

        }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Index 0 means Russian, stored as "ru", and index 1 means English, stored as "eng". Any
    /// stored value other than "ru", and a missing key, both select English.
    /// </summary>
    private void InitLanguagesPanel()
    {
        var dropdown = genericView.GetComponent<Dropdown>("languageDropdown");
        var options = new[] {"Russian", "English"}.Select(i => new Dropdown.OptionData(i)).ToList();
        dropdown.options = options;
        
        if (PlayerPrefs.HasKey("LocalizationLanguage"))
        {
            switch (PlayerPrefs.GetString("LocalizationLanguage"))
            {
                case "ru":
                    dropdown.value = 0;
                    break;
                default:
                    dropdown.value = 1;
                    break;
            }
        }
        else
        {
            dropdown.value = 1;
        }

        // The listener is added after the initial value is set, so loading the saved choice does
        // not write PlayerPrefs again. Any index other than 0 saves "eng".
        dropdown.onValueChanged.AddListener(id =>
        {
            switch (id)
            {
                case 0:
                    PlayerPrefs.SetString("LocalizationLanguage", "ru");
                    PlayerPrefs.Save();
                    break;
                default:
                    PlayerPrefs.SetString("LocalizationLanguage", "eng");
                    PlayerPrefs.Save();
                    break;
            }
        });
    }

    void Start()
    {
        var camCtrl = Camera.main.GetComponent<CameraController>();
        // Without a CameraController the camera fields keep their editor values and get no
        // listeners.
        if (camCtrl != null)
        {
            InitControls(camCtrl);
        }

        // Leaves the resource selector with no options.
        resourceTypeSelector.ClearOptions();

        resourceTypeSelector.RefreshShownValue();
        // Hiding happens after all setup, so Awake and Start never run again when the panel is
        // reopened.
        gameObject.SetActive(false);

        // Injection runs after the panel is hidden; NewDayStarted and DebugSettings are available
        // from here on.
        GetGUI().Binder.injector.Inject(this);
    }
    
    void OnEnable()
    {
        // The tutorial and promo toggles are inverted: on means the "No" mode is off, so
        // NoTutorialsMode true shows the toggle off.
        toggleTutorial.isOn = !LocalDebugData.NoTutorialsMode;
        // Each isOn is set before its listener is added, so syncing the UI does not call the
        // handler.
        toggleTutorial.onValueChanged.AddListener(OnToggleNoTutorial);
        
        shortSportsmenExercises.isOn = LocalDebugData.ShortSportsmenExercisesMode;
        shortSportsmenExercises.onValueChanged.AddListener(OnToggleShortSportsmenExercises);
        
        togglePromos.isOn = !LocalDebugData.NoPromoMode;
        togglePromos.onValueChanged.AddListener(OnTogglePromos);
        
        toggleUseAnyEquipment.isOn = DebugHacks.visitorCanUseAnyEquipment;
        toggleUseAnyEquipment.onValueChanged.AddListener(OnToggleUseAnyEquipment);
        
        fastEquipmentBreakage.isOn = DebugHacks.fastEquipmentBreakage;
        fastEquipmentBreakage.onValueChanged.AddListener(OnToggleFastEquipmentBreakage);

        // Reopening the panel disarms a pending delete, so it always takes two clicks within one
        // opening.
        if (deleteSaveTried)
        {
            deleteSaveTried = false;
            btnDeleteSave.targetGraphic.color = deleteSaveOriginalColor;
        }
        // Coroutines stop when the object is deactivated, so a ReEnableMoarMoney cut short by
        // closing would leave the button disabled without this line.
        btnMoarMoney.interactable = true;
    }

    void OnDisable()
    {
        toggleTutorial.onValueChanged.RemoveListener(OnToggleNoTutorial);
        shortSportsmenExercises.onValueChanged.RemoveListener(OnToggleShortSportsmenExercises);
        toggleUseAnyEquipment.onValueChanged.RemoveListener(OnToggleUseAnyEquipment);
        fastEquipmentBreakage.onValueChanged.RemoveListener(OnToggleFastEquipmentBreakage);
        
        dragStartPos = 0f;
        // Returns the panel to its undragged position so each opening starts at y = 0.
        rectTransform.anchoredPosition3D = Vector3.zero;
    }

    /// <summary>
    /// These public handlers have no callers in this code; each one fetches CameraController from
    /// the main camera on every call and does nothing if it is absent.
    /// </summary>
    [UsedImplicitly]
    public void TwistThrehsholdChanged(float value)
    {
        var camCtrl = Camera.main.GetComponent<CameraController>();
        if (camCtrl != null)
        {
            camCtrl.cameraMove.twistThreshold = value;
        }
    }

    [UsedImplicitly]
    public void CameraSmoothnessChanged(float value)
    {
        var camCtrl = Camera.main.GetComponent<CameraController>();
        if (camCtrl != null)
        {
            camCtrl.cameraMove.smoothness = value;
        }
    }

    [UsedImplicitly]
    public void PinchThrehsholdChanged(float value)
    {
        var camCtrl = Camera.main.GetComponent<CameraController>();
        if (camCtrl != null)
        {
            camCtrl.cameraMove.pinchThreshold = value;
        }
    }

    [UsedImplicitly]
    public void ZoomMultiplierCahnged(float value)
    {
        var camCtrl = Camera.main.GetComponent<CameraController>();
        if (camCtrl != null)
        {
            camCtrl.cameraZoom.zoomMultiplier = value;
        }
    }

    [UsedImplicitly]
    public void MoveMultiplierChanged(float value)
    {
        var camCtrl = Camera.main.GetComponent<CameraController>();
        if (camCtrl != null)
        {
            camCtrl.cameraMove.moveMultiplier = value;
        }
    }
    
    /// <summary>
    /// These handlers write straight into static flags, so the change holds after the panel closes.
    /// </summary>
    private void OnToggleUseAnyEquipment(bool value)
    {
        DebugHacks.visitorCanUseAnyEquipment = value;
    }

    /// <summary>
    /// Inverted to match the toggle's meaning: unchecking the toggle turns NoTutorialsMode on.
    /// </summary>
    private void OnToggleNoTutorial(bool value)
    {
        LocalDebugData.NoTutorialsMode = !value;
    }

    private void OnToggleShortSportsmenExercises(bool value)
    {
        LocalDebugData.ShortSportsmenExercisesMode = value;
    }
    
    /// <summary>
    /// Inverted like the tutorial toggle; unlike the others, this listener is not removed in
    /// OnDisable.
    /// </summary>
    private void OnTogglePromos(bool value)
    {
        LocalDebugData.NoPromoMode = !value;
    }

    private void OnToggleFastEquipmentBreakage(bool value)
    {
        DebugHacks.fastEquipmentBreakage = value;
    }

    /// <summary>
    /// Dispatches 1 to the injected signal, so it relies on Start having run the injector.
    /// </summary>
    private void OnNewDayClick()
    {
        NewDayStarted.Dispatch(1);
    }

    private void OneMinuteLeft()
    {
    }
    
    /// <summary>
    /// Works in two steps: the first click arms deletion and tints the button, and the second
    /// raises onPerformSaveGameDelete with the server toggle's state.
    /// </summary>
    private void OnDeleteClick()
    {
        if (deleteSaveTried)
        {
            if (onPerformSaveGameDelete != null)
            {
                onPerformSaveGameDelete(toggleDelteFromServer.isOn);
            }
        }
        else
        {
            deleteSaveTried = true;
            btnDeleteSave.targetGraphic.color = deleteSaveEnabledColor;
        }
    }

    /// <summary>
    /// Both fields must parse as integers. Convert.ToInt32 throws on an empty or non-numeric
    /// string, so coins "100" with an empty FitBucks field grants nothing and leaves the button
    /// enabled.
    /// </summary>
    private void OnMoarMoneyClick()
    {
        int coins = 0;
        int fitBucks = 0;
        try
        {
            coins = Convert.ToInt32(inputAddCoins.text);
            fitBucks = Convert.ToInt32(inputAddFitBucks.text);
        }
        catch (Exception)
        {
            return;
        }

        if ((coins > 0 || fitBucks > 0) && onAddMoneyEvent != null)
        {
            onAddMoneyEvent(coins, fitBucks);
        }

        // The button is locked even when nothing was granted, e.g. for 0 and 0, as long as both
        // fields parsed.
        btnMoarMoney.interactable = false;
        StartCoroutine(ReEnableMoarMoney());
    }

    /// <summary>
    /// Unlocks the money button one second after a grant; OnEnable also unlocks it if closing the
    /// panel stopped this coroutine.
    /// </summary>
    private IEnumerator ReEnableMoarMoney()
    {
        yield return new WaitForSeconds(1.0f);
        btnMoarMoney.interactable = true;
    }


    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Only y is recorded because dragging moves the panel vertically only.
        dragStartPos = rectTransform.anchoredPosition3D.y;
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        // Skips drag frames where the pointer is not over a raycast target, either now or where it
        // was pressed.
        if (!eventData.pointerCurrentRaycast.isValid || !eventData.pointerPressRaycast.isValid)
        {
            return;
        }

        var newPos = rectTransform.anchoredPosition3D;

        // The offset is measured from the press point in screen pixels and added unscaled to the
        // anchored position.
        var eventPosDiff = eventData
            .pointerCurrentRaycast.screenPosition.y - eventData.pointerPressRaycast.screenPosition.y;

        var newY = dragStartPos + eventPosDiff;
        // Worked example: height 600 and margin 50 give marginY -550; starting at -100 and
        // dragging 300 px up gives 200, which is clamped to 0.
        var marginY = - (rectTransform.rect.height - dragLimitMargin);

        if (newY < marginY)
            newY = marginY;
        else if (newY > 0f)
            newY = 0f;

        newPos.y = newY;

        rectTransform.anchoredPosition3D = newPos;
    }

    /// <summary>
    /// Copies current camera values into the fields with "F3" and applies edits when editing ends.
    /// The closures keep camCtrl, so edits go to the controller found in Start.
    /// </summary>
    void InitControls(CameraController camCtrl)
    {
        _twistThreshold.text = camCtrl.cameraMove.twistThreshold.ToString("F3");
        _pinchThreshold.text = camCtrl.cameraMove.pinchThreshold.ToString("F3");
        _moveMultiplier.text = camCtrl.cameraMove.moveMultiplier.ToString("F3");

        // Min and max are set before the value, so the current smoothness is clamped to 1 to 25
        // rather than to the slider's old range.
        _smoothness.minValue = 1;
        _smoothness.maxValue = 25;
        _smoothness.value = camCtrl.cameraMove.smoothness;

        _moveThreshold.text = camCtrl.cameraMove.moveThreshold.ToString("F3");

        _zoomMultiplier.text = camCtrl.cameraZoom.zoomMultiplier.ToString("F3");

        _rotationSpeed.text = camCtrl.cameraRotation.rotationSpeed.ToString("F3");

        // If parsing fails, e.g. "abc", the field is reset to the controller's current value
        // instead of changing it; float.TryParse uses the current culture's decimal separator.
        _twistThreshold.onEndEdit.AddListener(value =>
        {
            float parsed;

            if (float.TryParse(value, out parsed))
            {
                camCtrl.cameraMove.twistThreshold = parsed;
            }
            else
            {
                _twistThreshold.text = camCtrl.cameraMove.twistThreshold.ToString("F3");
            }
        });

        _pinchThreshold.onEndEdit.AddListener(value =>
        {
            float parsed;

            if (float.TryParse(value, out parsed))
            {
                camCtrl.cameraMove.pinchThreshold = parsed;
            }
            else
            {
                _pinchThreshold.text = camCtrl.cameraMove.pinchThreshold.ToString("F3");
            }
        });

        _moveMultiplier.onEndEdit.AddListener(value =>
        {
            float parsed;

            if (float.TryParse(value, out parsed))
            {
                camCtrl.cameraMove.moveMultiplier = parsed;
            }
            else
            {
                _moveMultiplier.text = camCtrl.cameraMove.moveMultiplier.ToString("F3");
            }
        });

        // Unlike the text fields, the slider applies its value live on each change.
        _smoothness.onValueChanged.AddListener(value =>
        {
            camCtrl.cameraMove.smoothness = value;
        });

        _moveThreshold.onEndEdit.AddListener(value =>
        {
            float parsed;

            if (float.TryParse(value, out parsed))
            {
                camCtrl.cameraMove.moveThreshold = parsed;
            }
            else
            {
                _moveThreshold.text = camCtrl.cameraMove.moveThreshold.ToString("F3");
            }
        });

        _zoomMultiplier.onEndEdit.AddListener(value =>
        {
            float parsed;

            if (float.TryParse(value, out parsed))
            {
                camCtrl.cameraZoom.zoomMultiplier = parsed;
            }
            else
            {
                _zoomMultiplier.text = camCtrl.cameraZoom.zoomMultiplier.ToString("F3");
            }
        });

        // Rotation speed follows the same pattern: parse when editing ends, or show the current
        // value again.
        _rotationSpeed.onEndEdit.AddListener(value =>
        {
            float parsed;

            if (float.TryParse(value, out parsed))
            {
                camCtrl.cameraRotation.rotationSpeed = parsed;
            }
            else
            {
                _rotationSpeed.text = camCtrl.cameraRotation.rotationSpeed.ToString("F3");
            }
        });
    }
}

}
