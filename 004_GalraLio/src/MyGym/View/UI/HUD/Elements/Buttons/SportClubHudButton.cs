using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    /// <summary>
    /// HUD button for the sport club unlock, with a timer and a "new"/"ready" badge.
    /// </summary>
    public class SportClubHudButton : HudButton
    {
        [Inject]
        public LogicSportsmen Sportsmen { get; set; }

        [EditorAssigned, SerializeField]
        protected GameObject badge;

        [EditorAssigned, SerializeField]
        protected ActiveText time;

        protected override bool CanBeEnabled
        {
            get { return Sportsmen.IsSportClubUnlockAvailable(); }
        }

        protected override void OnElementShown(bool value)
        {
            if (value)
            {
                time.textGetter = GetUnlockTimerString;
            }
        }

        private string GetUnlockTimerString()
        {
            var timer = Sportsmen.GetUnlockTime();
            // No timer means the unlock has not started, so "new" is shown.
            if (timer == null)
            {
                badge.SetActive(true);
                return Loc.Get("idNew");
            }
            // Under one second counts as ready, so the text never shows 0.
            if (timer.secondsToFinish < 1)
            {
                badge.SetActive(true);
                return Loc.Get("idReady");
            }
            badge.SetActive(false);
            return PrintHelper.GetTimeString((int)timer.secondsToFinish);
        }
    }
}
