/*
 * HUD button for the juice bar feature, enabled only while that feature is available for unlock or
 * pending. When the element is shown it installs a text getter on its ActiveText. The getter
 * reports "new", "ready" or the remaining unlock time. Producing that text also switches the badge
 * on or off as a side effect.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class JuiceBarHudButton : HudButton
    {
        /// <summary>
        /// Injected from outside; CanBeEnabled and the text getter both read it, so it must be set
        /// before either runs.
        /// </summary>
        [Inject] public LogicJuiceBar JuiceBar { get; set; }

        [SerializeField]
        [JetBrains.Annotations.EditorAssigned]
        protected GameObject badge;

        [JetBrains.Annotations.EditorAssigned]
        [SerializeField] protected ActiveText activeText;

        /// <summary>
        /// Any other result type, such as already unlocked, leaves the button disabled.
        /// </summary>
        protected override bool CanBeEnabled => JuiceBar.canUseMyFeature.type == Logic.CanUseFeatureResult.ResultType.AvailableForUnlock || JuiceBar.canUseMyFeature.type == Logic.CanUseFeatureResult.ResultType.Pending;

        protected override void OnElementShown(bool value)
        {
            // The getter is assigned only once, so repeated shows keep the first one installed.
            if (activeText.textGetter == null) {
                activeText.textGetter = OnGetUnlockTimerString;
            }
        }

        private string OnGetUnlockTimerString() => GetUnlockTimerString();

        /// <summary>
        /// Returns an empty string for any other state, or when the feature is pending but has no
        /// timer; in those cases the badge keeps its last state. Example: 125.7 seconds left hides
        /// the badge and formats 125 seconds. 0.4 seconds left shows the badge and the "ready"
        /// text.
        /// </summary>
        private string GetUnlockTimerString()
        {
            Logic.CanUseFeatureResult res = JuiceBar.canUseMyFeature;
            if (res.type == Logic.CanUseFeatureResult.ResultType.AvailableForUnlock)
            {
                badge.SetActive(true);
                return Loc.Get("idNew");
            }
            else if (res.type == Logic.CanUseFeatureResult.ResultType.Pending)
            {
                Timer.TimerFloat timer = JuiceBar.GetUnlockTimer();
                if (timer != null) {
                    if (timer.secondsToFinish < 1f) {
                        badge.SetActive(true);
                        return Loc.Get("idReady");
                    } else {
                        badge.SetActive(false);
                        return PrintHelper.GetTimeString((int)timer.secondsToFinish);
                    }
                } 
            }
            return string.Empty;
        }
    }
}
