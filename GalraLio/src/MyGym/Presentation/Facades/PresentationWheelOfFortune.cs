/*
 * Connects the wheel-of-fortune window and a 3D wheel in the scene to LogicWheelOfFortune. Awake
 * wires the view's callbacks to this presenter. Opening from the city checks the unlock level,
 * running tutorials and the cooldown, then randomizes prizes before showing the window. Prize
 * sprites and values are written into the wheel's PlayMaker FSM arrays; after each spin the logic
 * is updated, the prizes are re-randomized and the FSM is restarted. UpdateView chooses the window
 * mode from the cooldown timer, ad availability and CanSpin, while UpdateTimerOnScene shows the
 * cooldown on the 3D wheel.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Presentation.Facades {
public class PresentationWheelOfFortune : BasePresenter<PresentationWheelOfFortune,LogicWheelOfFortune> {
    WheelOfFortuneView view;
    WheelOfFortuneView3d view3d;
    protected override void Awake() {
        base.Awake();
        view = gui.wheelOfFortune;
        view.onShowByCityClick += OnShowByCityClick;
        view.OnUpdateContentOnShow_Callback = () => {
            UpdateView();
        };
        view.SetUpArray_Callback = SetUpItemsOnFSM;
        view.OnSpinEnded_Callback = OnSpinEnded;
        view.actionItemSelected = OnItemSelected;
        view.actionWatchAd = WatchAd;

        // Found by searching the scene; UpdateTimerOnScene uses it without a null check, so one
        // must exist.
        view3d = FindObjectOfType<WheelOfFortuneView3d>();
    }

    protected override void Start() {
        base.Start();
    }

    void SetUpItemsOnFSM() {
        // Only the shorter of the two lists is pushed: 8 view slots and 6 logic items give arrays
        // of 6. UpdateView logs the mismatch.
        int count = Mathf.Min(view.items.Count, logic.items.Count);
        var shapes = view.wheel.FSM.FsmVariables.GetFsmArray("PrizeIconArray");
        var values = view.wheel.FSM.FsmVariables.GetFsmArray("PrizeValueArray");
        var sprites = new Sprite[count];
        var strings = new string[count];
        for (int idx = 0; idx < count; ++idx) {
            var item = logic.items[idx];
            sprites[idx] = item.GetSprite();
            strings[idx] = item.value.ToString();
        }
        shapes.Values = sprites;
        values.Values = strings;
    }

    void OnSpinEnded() {
        logic.SpinEnded();
        // The spin result is applied before the prizes change, and Restart makes the wheel show
        // the new set.
        logic.RandomizeItems();
        SetUpItemsOnFSM();
        view.wheel.FSM.SendEvent("Restart");
    }

    public void OnPostLoad() {
        UpdateTimerOnScene();
    }

    void OnShowByCityClick() {
        if (!logic.isAvailable) {
            gui.confirmWnd.OnCustom(
                Data.Loc.Get("WOFWilUnlockAtHeader"),
                Data.Loc.Get("WOFWilUnlockAtMsg") + string.Format(" {0}", logic.levelOfUnlock),
                null, false
            );
            return;
        }
        if (logic.isAnyTutorialRunning) {
            return;
        }
        // Clicks are ignored while the cooldown is still counting down.
        if (logic.timer != null && logic.timer.secondsToFinish > 0) {
            return;
        }
        logic.RandomizeItems();
        view.Show();
    }

    void OnItemSelected(int idx) {
        logic.OnItemSelected(idx);
        UpdateView();
        UpdateTimerOnScene();
    }

    void UpdateView() {
        if ( view == null || view.gameObject == null ) {
            Debug.LogError("PresentationWheelOfFortune:UpdateView [view == null || view.gameObject == null]");
            return;
        }
        if ( view.items.Count != logic.items.Count ) {
            Debug.LogError("PresentationWheelOfFortune : view.items.Count != logic.items.Count");
        }
        if (logic.timer != null) {
            view.txtDescription = Data.Loc.Get("idWheelNeedtoWait");
        } else {
            // The no-ads text appears only when ads are unavailable and no spin remains.
            view.txtDescription = !HasAds() && !logic.CanSpin() ? Data.Loc.Get("idWheelNoAds") : Data.Loc.Get("idWheelRules") ;
        }
        view.remainingSpins = Data.Loc.Get("wheelRmnngSpns") + " : " + logic.remainingSpins;
        view.sliderValue = logic.remainingSpinsRatio;

        // While a cooldown exists the window shows the timer and UpdateTimer ticks it. Otherwise
        // the mode is Spin if a spin remains, else WatchAd or NoAd depending on ads.
        if (logic.timer != null) {
            view.mode = WheelOfFortuneView.Mode.Timer;
            view.OnLiveUpdate_Callback = UpdateTimer;
            return;
        }
        view.OnLiveUpdate_Callback = null;
        if (HasAds()) {
            if (logic.CanSpin()) {
                view.mode = WheelOfFortuneView.Mode.Spin;
            } else {
                view.mode = WheelOfFortuneView.Mode.WatchAd;
            }
            return;
        }

        if (logic.CanSpin()) {
            view.mode = WheelOfFortuneView.Mode.Spin;
        } else {
            view.mode = WheelOfFortuneView.Mode.NoAd;
        }
    }

    void UpdateTimer() {
        if (logic.timer != null) {
            if (logic.timer.secondsToFinish > 0) {
                view.txtTimer = Data.Loc.Get("wheelSpnsRst") + " " + PrintHelper.GetTimeString( logic.timer.timeSpan );
            } else {
                // At zero the timer is reset and the view rebuilt, which also clears the
                // live-update callback.
                logic.ResetTimer();
                UpdateView();
            }
        }
    }

    void UpdateTimerOnScene() {
        if (logic.timer != null  && logic.timer.secondsToFinish > 0) {
            // Blinking stops while counting, and SetTimer runs only if the 3D timer is not already
            // showing.
            view3d.setBlinking = false;
            if(view3d.timerIsOn)
                return;
            view3d.SetTimer(logic.timer.secondsToFinish);
        } else {
            view3d.setBlinking = true;
            if(view3d.timerIsOn)
                view3d.HideTimer();
        }
    }


    bool HasAds() {
        return Advertisements.instance.IsRewardedVideoEnableCanShow();
    }

    void WatchAd() {
        // A view is counted only when the ad was actually started; AdWatched refreshes the window
        // whatever the result.
        if (Advertisements.instance.ShowAdForWheelOfFortune(AdWatched)) {
            logic.IncViews();
        }
    }

    void AdWatched(ShowResult result, int value, string reward) {
        UpdateView();
    }
}
}
