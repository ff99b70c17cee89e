/*
 * HUD button for the sport club, shown while the feature is available for unlock or pending. When
 * shown, it gives its ActiveText GetUnlockTimerString as the text source. That getter reads the
 * sport club room's timer and picks a label while toggling the badge.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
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
            get
            {
                // Shown while the sport club can be unlocked or its unlock is running.
                var state = Sportsmen.CanUseMyFeature.Type;
                return state == Logic.CanUseFeatureResult.ResultType.AvailableForUnlock
                    || state == Logic.CanUseFeatureResult.ResultType.Pending;
            }
        }

        protected override void OnElementShown(bool value)
        {
            if (value)
            {
                // The getter is only assigned on show; hiding leaves it in place.
                time.textGetter = GetUnlockTimerString;
            }
        }

        private string GetUnlockTimerString()
        {
            // The room's unlock timer, seen through its skip; there is none before the unlock.
            var timer = Sportsmen.RoomManager.Get<Logic.Rooms.Types.SportClubRoom>().Skippable;
            if (timer == null)
            {
                badge.SetActive(true);
                return Loc.Get("idNew");
            }
            // Less than one unit left counts as finished, so 0.4 left gives the ready label with
            // the badge on.
            if (timer.TimeLeft < 1)
            {
                badge.SetActive(true);
                return Loc.Get("idReady");
            }
            badge.SetActive(false);
            // The badge hides while time remains, and the value is truncated to an int: 90.7 is
            // formatted as 90.
            return PrintHelper.GetTimeString((int)timer.TimeLeft);
        }
    }
}
