/*
 * Schedules device local notifications when the application is paused during a running game, and
 * clears them at start and whenever the pause state changes in a running game. A pause signal
 * drives OnApplicationPause, which clears everything through the presenter and, only on pause,
 * runs the update methods in turn. These read timers from gameCore's managers and either set a
 * notification under a fixed string key at a UTC time or cancel that key. Exceptions are caught
 * and logged per notification, so a failure in one does not stop the later ones, and the Daily
 * Active series is rebuilt last on every such pause.
 */
using UnityEngine;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.DailyQuests;
using GalraLio.MyGym.Data.Shop;
using GalraLio.MyGym.Data.Quests.SportLane;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Room;
using System;

namespace GalraLio.MyGym.Logic.Notifications.Facade
{
    public class LogicNotifications : LogicComponent<PresentationNotifications, LogicNotifications>
    {
        /// <summary>
        /// Source of the pause callback. Start subscribes and CleanUp unsubscribes, so the listener
        /// lives exactly as long as this component.
        /// </summary>
        [Inject] public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        #region Initialization

        protected override void Start()
        {
            base.Start();
            // Removes notifications scheduled before this start, so the ones set at the last pause
            // do not fire while the game is open.
            Presenter.ClearLocalNotifications();
            ApplicationPausedSignal.AddListener(OnApplicationPause);
        }

        #endregion

        #region Cleanup

        protected override void CleanUp()
        {
            ApplicationPausedSignal.RemoveListener(OnApplicationPause);
        }

        #endregion

        #region Handling

        private void OnApplicationPause(bool pause)
        {
            // Outside the game state, or before the game has started, nothing is cleared or
            // scheduled, because the update methods read gameCore's managers.
            if (PersistentCore.globalState == GlobalState.Game && gameCore != null && gameCore.isGameStarted)
            {
                // This runs on both pause and resume. On resume it removes everything pending, and
                // on pause it gives a blank slate before rescheduling.
                Presenter.ClearLocalNotifications();
                // Only pausing schedules; resuming leaves no notifications pending.
                if (pause)
                {
                    UpdateVisitorsFinishedExercises();
                    UpdateEquipmentAssemblyComplete();
                    UpdateDailyQuest();
                    UpdateSportResourcesCooldownFinished();
                    UpdateSportsmenFinishedExercises();
                    UpdateLaneQuestCooldownFinished();
                    UpdateLaneQuestAlmostFinished();
                    UpdateSportClubUnlock();
                    UpdateJuiceBarUnlock();
                    UpdateJuiceBarOrders();
                    UpdateDailyActive();
                }
            }
        }

        private void UpdateVisitorsFinishedExercises()
        {
            try
            {
                DateTime utcNow = DateTime.UtcNow;
                if (gameCore.personManager != null && gameCore.personManager.persons != null)
                {
                    // Among visitors still training, this picks the one that finishes last, so the
                    // single notification fires when all current exercises are done. For example,
                    // end times 5 and 20 minutes away give one notification at 20 minutes.
                    Person notifyPerson = gameCore.personManager.persons.Values
                        .Where(p => p is PersonVisitor && p.isTraining && p.exerciseEndTime > utcNow)
                        .OrderByDescending(p => p.exerciseEndTime)
                        .FirstOrDefault();
                    if (notifyPerson != null)
                    {
                        Presenter.SetNotification("VisitorsFinishedExercises", notifyPerson.exerciseEndTime, true);
                        return;
                    }
                }
                // Reached when no visitor is still training or the person data is missing; it
                // removes any pending notification under this key.
                Presenter.CancelLocalNotification("VisitorsFinishedExercises", true, true);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Exception while trying to set 'VisitorsFinishedExercises' notification: {0}.", ex);
            }
        }

        private void UpdateEquipmentAssemblyComplete()
        {
            try
            {
                DateTime utcNow = DateTime.UtcNow;
                if (gameCore.equipmentManager != null && gameCore.equipmentManager.equipment != null)
                {
                    // The same latest-end rule applies to equipment still assembling, counting
                    // only items whose estate type is Equipment.
                    Equipment notifyEquipment = gameCore.equipmentManager.equipment.Values
                        .Where(e => e.estateType.itemType == EstateItemType.Equipment && e.state == EquipmentState.Assembling && e.assemblyEndTime > utcNow)
                        .OrderByDescending(e => e.assemblyEndTime)
                        .FirstOrDefault();
                    if (notifyEquipment != null)
                    {
                        Presenter.SetNotification("EquipmentAssemblyComplete", notifyEquipment.assemblyEndTime, true);
                        return;
                    }
                }
                Presenter.CancelLocalNotification("EquipmentAssemblyComplete", true, true);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Exception while trying to set 'EquipmentAssemblyComplete' notification: {0}.", ex);
            }
        }

        private void UpdateDailyQuest()
        {
            try
            {
                if (gameCore.quests != null && gameCore.quests.dailyQuests != null && gameCore.quests.dailyQuests.quests != null)
                {
                    // Picks the running quest timer with the latest timeEnd; a timer with no
                    // seconds left is skipped.
                    DailyQuestLogic notifyQuest = gameCore.quests.dailyQuests.quests
                        .Where(q => q.Timer != null && q.Timer.secondsToFinish > 0f)
                        .OrderByDescending(q => q.Timer.timeEnd)
                        .FirstOrDefault();
                    if (notifyQuest != null)
                    {
                        // The time is built from the remaining seconds relative to UtcNow, so 3600
                        // seconds left gives UtcNow plus one hour.
                        Presenter.SetNotification("DailyQuest", DateTime.UtcNow + TimeSpan.FromSeconds(notifyQuest.Timer.secondsToFinish), true);
                        return;
                    }
                }
                Presenter.CancelLocalNotification("DailyQuest", true, true);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Exception while trying to set 'DailyQuest' notification: {0}.", ex);
            }
        }

        private void UpdateSportResourcesCooldownFinished()
        {
            try
            {
                // If shopUltimate is missing, the null-conditional yields null and control falls
                // through to the cancel below.
                var sportItems = gameCore.shopUltimate?.GetItems<SportResourceShopItem>();
                if (sportItems != null)
                {
                    // Maps each sport resource item to its cooldown timer, keeps the running ones
                    // and takes the one ending last, so the notification fires once every cooldown
                    // has finished.
                    TimerFloat cooldownTimer = sportItems
                        .Select(r => gameCore.shopUltimate.GetTimerForItem(r))
                        .Where(t => t != null && t.secondsToFinish > 0f)
                        .OrderByDescending(t => t.timeEnd)
                        .FirstOrDefault();
                    if (cooldownTimer != null)
                    {
                        Presenter.SetNotification("SportResourcesCooldownFinished", DateTime.UtcNow + TimeSpan.FromSeconds(cooldownTimer.secondsToFinish), true);
                        return;
                    }
                }
                Presenter.CancelLocalNotification("SportResourcesCooldownFinished", true, true);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Exception while trying to set 'SportResourcesCooldownFinished' notification: {0}.", ex);
            }
        }

        private void UpdateSportsmenFinishedExercises()
        {
            try
            {
                DateTime utcNow = DateTime.UtcNow;
                if (gameCore.personManager != null && gameCore.personManager.sportsmen != null && gameCore.personManager.sportsmen.members != null)
                {
                    // Sportsmen come from their own member list rather than the persons map, with
                    // the same latest-finishing rule.
                    PersonSportsman notifyPerson = gameCore.personManager.sportsmen.members
                        .Where(s => s.isTraining && s.exerciseEndTime > utcNow)
                        .OrderByDescending(s => s.exerciseEndTime)
                        .FirstOrDefault();
                    if (notifyPerson != null)
                    {
                        // Passes the localized name of the sportsman's current or next type as an
                        // extra argument, looked up in DataTables by type.
                        Presenter.SetNotification("SportsmenFinishedExercises", notifyPerson.exerciseEndTime, true,
                            Loc.Get(DataTables.instance.sportsmen[notifyPerson.currentOrNextSportsmanType].locNameId));
                        return;
                    }
                }
                Presenter.CancelLocalNotification("SportsmenFinishedExercises", true, true);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Exception while trying to set 'SportsmenFinishedExercises' notification: {0}.", ex);
            }
        }

        private void UpdateLaneQuestCooldownFinished()
        {
            // These null checks sit outside the try. When there is no lane quest, neither set nor
            // cancel runs, so this key stays as ClearLocalNotifications left it.
            if (gameCore.sportLaneQuest != null && gameCore.sportLaneQuest.currentLaneQuest != null)
            {
                LaneQuestLogic currentQuest = gameCore.sportLaneQuest.currentLaneQuest;
                try
                {
                    // Only the waiting-for-new-quests cooldown with time left is notified; any
                    // other state, a missing timer or an expired timer cancels the key.
                    if (currentQuest.state == LaneQuestState.WaitForNewQuests && currentQuest.currentStateTimer != null && currentQuest.currentStateTimer.secondsToFinish > 0f)
                    {
                        // The timer's timeSpan is taken as the remaining time and added to UtcNow.
                        Presenter.SetNotification("LaneQuestCooldownFinished", DateTime.UtcNow + currentQuest.currentStateTimer.timeSpan, true);
                        return;
                    }
                    Presenter.CancelLocalNotification("LaneQuestCooldownFinished", true, true);
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("Exception while trying to set 'LaneQuestCooldownFinished' notification: {0}.", ex);
                }
            }
        }

        private void UpdateLaneQuestAlmostFinished()
        {
            if (gameCore.sportLaneQuest != null && gameCore.sportLaneQuest.currentLaneQuest != null)
            {
                LaneQuestLogic currentQuest = gameCore.sportLaneQuest.currentLaneQuest;
                try
                {
                    // Lead time: the notification fires two hours before the accumulation phase
                    // ends.
                    TimeSpan notifyTime = TimeSpan.FromHours(2.0);
                    // Requires more than two hours left. For example, 5 hours remaining schedules
                    // at UtcNow plus 3 hours, while 90 minutes remaining cancels instead.
                    if (currentQuest.state == LaneQuestState.ProgressAccumulation && currentQuest.currentStateTimer != null && currentQuest.currentStateTimer.timeSpan > notifyTime)
                    {
                        Presenter.SetNotification("LaneQuestAlmostFinished",
                            DateTime.UtcNow + currentQuest.currentStateTimer.timeSpan - notifyTime, true);
                        return;
                    }
                    Presenter.CancelLocalNotification("LaneQuestAlmostFinished", true, true);
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("Exception while trying to set 'LaneQuestAlmostFinished' notification: {0}.", ex);
                }
            }
        }

        private void UpdateSportClubUnlock()
        {
            if (gameCore.roomManager != null)
            {
                try
                {
                    // A null name means there is no sport club room, and then nothing is set or
                    // cancelled.
                    string sportClubName = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);
                    if (sportClubName != null)
                    {
                        TimerFloat unlockTimer = gameCore.roomManager.GetUnlockTimer(sportClubName);
                        if (unlockTimer != null && unlockTimer.secondsToFinish > 0f)
                        {
                            // Stage 0 uses the plain key and header. A positive stage selects the
                            // Room-suffixed key and a header with the stage number, so stage 2
                            // reads the localization key unlock{name}Room2Header.
                            int expandStage = gameCore.roomManager.GetRoomExpandStage(sportClubName);
                            if (expandStage > 0)
                            {
                                Presenter.SetNotification($"Unlocked{sportClubName}Room", DateTime.UtcNow + unlockTimer.timeSpan, true,
                                    Loc.Get($"unlock{sportClubName}Room{expandStage}Header"));
                                return;
                            }
                            else
                            {
                                Presenter.SetNotification($"Unlocked{sportClubName}", DateTime.UtcNow + unlockTimer.timeSpan, true,
                                    Loc.Get($"unlock{sportClubName}Header"));
                                return;
                            }
                        }
                        // With no running unlock timer, both key variants are cancelled, since
                        // either may have been set at an earlier pause.
                        Presenter.CancelLocalNotification($"Unlocked{sportClubName}Room", true, true);
                        Presenter.CancelLocalNotification($"Unlocked{sportClubName}", true, true);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("Exception while trying to set Sport Club unlock notification: {0}.", ex);
                }
            }
        }

        private void UpdateJuiceBarUnlock()
        {
            if (gameCore.roomManager != null)
            {
            }
        }

        private void UpdateJuiceBarOrders()
        {
        }

        #endregion

        #region Daily Active

        /// <summary>
        /// Replaces the Daily Active series with ten reminders at 8 hours and at 1, 2, 3, 5, 7, 10,
        /// 14, 21 and 30 days from now, so a player who stays away gets them at widening gaps.
        /// </summary>
        private void UpdateDailyActive()
        {
            try
            {
                // Cancelled first because all ten reminders below share this one key and are added
                // one by one.
                Presenter.CancelLocalNotification("DailyActive", true, true);
                // The third argument is false for this series, while every other notification set
                // in this class passes true.
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromHours(8.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(1.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(2.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(3.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(5.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(7.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(10.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(14.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(21.0), false);
                Presenter.SetNotification("DailyActive", DateTime.UtcNow + TimeSpan.FromDays(30.0), false);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Exception while trying to set 'DailyActive' notification: {0}.", ex);
            }
        }

        #endregion
    }
}
