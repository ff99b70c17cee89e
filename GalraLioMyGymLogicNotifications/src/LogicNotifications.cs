/*
 * Schedules the game's local notifications at the moment the app is paused, using the timers of
 * the gym's subsystems. Start clears any notifications left from an earlier session and subscribes
 * to the pause and level-up signals, and CleanUp removes those listeners. On each pause signal
 * after the game has started, all notifications are cleared. On a pause (not a resume) a fixed
 * series of Update methods runs. Each reads one subsystem's state and either sets a notification
 * for a UTC fire time under a string key or cancels that key. The actual scheduling is delegated
 * to the presenter.
 */
using System;
using System.Linq;
using System.Reflection;
using Logic.FacadesBase;
using strange.extensions.signal.impl;
using GalraLio;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;

namespace GalraLio.MyGym.Logic.Notifications
{
    /// <summary>
    /// Logic half of the notifications component; it decides what to schedule and when, while
    /// PresentationNotifications performs the platform calls.
    /// </summary>
    public class LogicNotifications : LogicComponent<PresentationNotifications, LogicNotifications>
    {
        /// <summary>
        /// Typed alias for the base class's presenter field, used by every scheduling call below.
        /// </summary>
        private PresentationNotifications Presenter => presenter;

        #region Public members

        /// <summary>
        /// Set by property injection; Start and CleanUp dereference ApplicationPausedSignal without
        /// a null check, while LevelUpSignal is null-checked at both places.
        /// </summary>
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        [Inject]
        public Game Game { get; set; }

        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public LogicSportsmen LogicSportsmen { get; set; }

        [Inject]
        public SportLaneQuestLogic SportLaneQuestLogic { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public LogicWheelOfFortune LogicWheelOfFortune { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public MyGym.Persons.IPersonaManager PersonaManager { get; set; }

        #endregion

        #region Protected members

        protected override void Start()
        {
            // Base setup runs first so the presenter and injected members are ready before the
            // clear and the subscriptions.
            base.Start();

            // Need to clear on game launch.
            Presenter.ClearLocalNotifications();

            // The listeners added here are the same two that CleanUp removes, so the pairs must
            // stay in step when one is added or renamed.
            ApplicationPausedSignal.AddListener(OnApplicationPause);
            LevelUpSignal?.AddListener(OnLevelUp);
        }

        /// <summary>
        /// Mirrors Start by detaching both listeners; base.CleanUp is not called here.
        /// </summary>
        protected override void CleanUp()
        {
            ApplicationPausedSignal.RemoveListener(OnApplicationPause);
            LevelUpSignal?.RemoveListener(OnLevelUp);
        }

        #endregion

        #region Private members

        /// <summary>
        /// A resume (pause false) only clears pending notifications, so nothing fires while the
        /// player is in the game. A pause rebuilds the whole set from current timers.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            // Pause signals that arrive before the game has started are ignored entirely, so
            // nothing is cleared or scheduled then.
            if (Game.HasStarted)
            {
                Presenter.ClearLocalNotifications();

                if (pause)
                {
                    // Each call uses its own keys and most catch their own exceptions, so a
                    // failure in one subsystem is logged and the later calls still run.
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
                    UpdateWheelOfFortune();
                    UpdateDailyActive();
                    UpdateCareeristEnergyRestored();
                    UpdateCareeristFinishedExercises();
                }
            }
        }

        /// <summary>
        /// Chooses the training visitor whose exercise ends latest, so the notification fires once
        /// every visitor now training is done. For example, ends at now+5min and now+12min give a
        /// fire time of now+12min. Exercises that already ended are excluded by the exerciseEndTime
        /// &gt; now filter.
        /// </summary>
        private void UpdateVisitorsFinishedExercises()
        {
            try
            {
                var now = DateTime.UtcNow;
                if (PersonManager.persons != null)
                {
                    var visitor = PersonManager.persons.Values
                        .Where(p => p is PersonVisitor && p.isTraining && p.exerciseEndTime > now)
                        .OrderByDescending(p => p.exerciseEndTime)
                        .FirstOrDefault();
                    if (visitor != null)
                    {
                        Presenter.SetNotification("VisitorsFinishedExercises", visitor.exerciseEndTime, true);
                        return;
                    }
                }

                // Reached when there is no person collection or no visitor is still training; the
                // key is cancelled instead of being left stale.
                Presenter.CancelLocalNotification("VisitorsFinishedExercises", true, true);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'VisitorsFinishedExercises' notification: {0}.", e);
            }
        }

        /// <summary>
        /// Same latest-end pattern as the visitors, restricted to Equipment-subtype items in the
        /// Assembling state whose assembly end is still in the future.
        /// </summary>
        private void UpdateEquipmentAssemblyComplete()
        {
            try
            {
                var now = DateTime.UtcNow;
                if (EquipmentManager.Equipments != null)
                {
                    var equipment = EquipmentManager.Equipments.Values
                        .Where(e => e.estateType.itemType == EstateType.Subtype.Equipment &&
                                    e.state == EquipmentState.Assembling && e.assemblyEndTime > now)
                        .OrderByDescending(e => e.assemblyEndTime)
                        .FirstOrDefault();
                    if (equipment != null)
                    {
                        Presenter.SetNotification("EquipmentAssemblyComplete", equipment.assemblyEndTime, true);
                        return;
                    }
                }

                Presenter.CancelLocalNotification("EquipmentAssemblyComplete", true, true);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'EquipmentAssemblyComplete' notification: {0}.", e);
            }
        }

        private void UpdateDailyQuest()
        {
            try
            {
                // Null-conditional chain: a missing DailyQuests or Quests collection yields null
                // and falls through to the cancel branch. Quests are sorted by TimeEnd, but the
                // fire time is rebuilt from SecondsToFinish relative to now.
                var dailyQuest = LogicQuests.DailyQuests?.Quests?
                    .Where(q => q.Timer != null && q.Timer.SecondsToFinish > 0)
                    .OrderByDescending(q => q.Timer.TimeEnd)
                    .FirstOrDefault();

                if (dailyQuest != null)
                {
                    Presenter.SetNotification("DailyQuest",
                        DateTime.UtcNow + TimeSpan.FromSeconds(dailyQuest.Timer.SecondsToFinish),
                        true);
                }
                else
                {
                    Presenter.CancelLocalNotification("DailyQuest", true, true);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'DailyQuest' notification: {0}.", e);
            }
        }

        /// <summary>
        /// Maps every sport resource shop item to its cooldown timer. Items without a timer or with
        /// a finished timer are dropped, and the longest-running cooldown sets the fire time.
        /// GetItems is called again for the query, and that second result is the one enumerated.
        /// </summary>
        private void UpdateSportResourcesCooldownFinished()
        {
            try
            {
                if (ShoppingProvider.DefaultShop.GetItems<SportResourceShopItem>() != null)
                {
                    var resource = ShoppingProvider.DefaultShop.GetItems<SportResourceShopItem>()
                        .Select(r => ShoppingProvider.GetTimerForItem(r))
                        .Where(t => t != null && t.SecondsToFinish > 0)
                        .OrderByDescending(t => t.TimeEnd)
                        .FirstOrDefault();

                    if (resource != null)
                    {
                        Presenter.SetNotification("SportResourcesCooldownFinished", DateTime.UtcNow + TimeSpan.FromSeconds(resource.SecondsToFinish), true);
                        return;
                    }
                }

                Presenter.CancelLocalNotification("SportResourcesCooldownFinished", true, true);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'SportResourcesCooldownFinished' notification: {0}.", e);
            }
        }

        /// <summary>
        /// Latest-finishing training sportsman. Their localized type name is passed as an extra
        /// argument for the notification text.
        /// </summary>
        private void UpdateSportsmenFinishedExercises()
        {
            try
            {
                var now = DateTime.UtcNow;
                if (LogicSportsmen.members != null)
                {
                    var sportsman = LogicSportsmen.members
                        .Where(s => s.isTraining && s.exerciseEndTime > now)
                        .OrderByDescending(s => s.exerciseEndTime)
                        .FirstOrDefault();
                    if (sportsman != null)
                    {
                        // The name comes from the data table entry for currentOrNextSportsmanType.
                        // If that lookup throws, the catch logs it and neither set nor cancel
                        // happens for this key.
                        var name = Loc.Get(DataTables.instance.sportsmen[sportsman.currentOrNextSportsmanType].locNameId);
                        Presenter.SetNotification("SportsmenFinishedExercises", sportsman.exerciseEndTime, true, name);
                        return;
                    }
                }

                Presenter.CancelLocalNotification("SportsmenFinishedExercises", true, true);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'SportsmenFinishedExercises' notification: {0}.", e);
            }
        }

        private void UpdateLaneQuestCooldownFinished()
        {
            // With no current lane quest this method does nothing, so it neither sets nor cancels
            // its key.
            if (SportLaneQuestLogic.CurrentLaneQuest != null)
            {
                var lane = SportLaneQuestLogic.CurrentLaneQuest;
                try
                {
                    // Fires when the wait-for-new-quests cooldown ends. The fire time uses the
                    // timer's TimeSpan, while the guard checks SecondsToFinish.
                    if (lane.State == LaneQuestState.WaitForNewQuests && lane.CurrentStateTimer != null && lane.CurrentStateTimer.SecondsToFinish > 0)
                    {
                        Presenter.SetNotification("LaneQuestCooldownFinished", DateTime.UtcNow + lane.CurrentStateTimer.TimeSpan, true);
                    }
                    else
                    {
                        Presenter.CancelLocalNotification("LaneQuestCooldownFinished", true, true);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Exception while trying to set 'LaneQuestCooldownFinished' notification: {0}.", e);
                }
            }
        }

        private void UpdateLaneQuestAlmostFinished()
        {
            if (SportLaneQuestLogic.CurrentLaneQuest != null)
            {
                var lane = SportLaneQuestLogic.CurrentLaneQuest;
                try
                {
                    // The notification is placed two hours before the progress phase ends. For
                    // example, 5h left gives a fire time of now+3h. With exactly 2h or less left,
                    // the strict > check sends it to the cancel branch.
                    var notifyTime = TimeSpan.FromHours(2);
                    if (lane.State == LaneQuestState.ProgressAccumulation && lane.CurrentStateTimer != null &&
                        lane.CurrentStateTimer.TimeSpan > notifyTime)
                    {
                        Presenter.SetNotification("LaneQuestAlmostFinished",
                            DateTime.UtcNow + lane.CurrentStateTimer.TimeSpan - notifyTime, true);
                    }
                    else
                    {
                        Presenter.CancelLocalNotification("LaneQuestAlmostFinished", true, true);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Exception while trying to set 'LaneQuestAlmostFinished' notification: {0}.", e);
                }
            }
        }

        private void UpdateSportClubUnlock()
        {
            try
            {
                // If Get returns null, reading Name throws and the catch logs it. A null Name
                // skips both setting and cancelling.
                var sportClub = RoomManager.Get<SportClubRoom>();
                var roomName = sportClub.Name;
                if (roomName != null)
                {
                    var timer = sportClub.Skippable;
                    if (timer != null && timer.TimeLeft > 0)
                    {
                        // An expand level above zero uses key "Unlocked{name}Room" and header
                        // "unlock{name}Room{level}Header". For example, name X at level 2 gives
                        // "UnlockedXRoom" and "unlockXRoom2Header". Level zero or below uses
                        // "Unlocked{name}" with "unlock{name}Header".
                        var expandLevel = sportClub.ExpandLevel;
                        if (expandLevel > 0)
                        {
                            Presenter.SetNotification("Unlocked" + roomName + "Room",
                                DateTime.UtcNow + TimeSpan.FromSeconds(timer.TimeLeft), true,
                                Loc.Get(String.Format("unlock{0}Room{1}Header", roomName, expandLevel)));
                        }
                        else
                        {
                            Presenter.SetNotification("Unlocked" + roomName,
                                DateTime.UtcNow + TimeSpan.FromSeconds(timer.TimeLeft), true,
                                Loc.Get("unlock" + roomName + "Header"));
                        }
                    }
                    else
                    {
                        // Both key forms are cancelled because either may have been scheduled,
                        // depending on the expand level at that time.
                        Presenter.CancelLocalNotification("Unlocked" + roomName + "Room", true, true);
                        Presenter.CancelLocalNotification("Unlocked" + roomName, true, true);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set Sport Club unlock notification: {0}.", e);
            }
        }

        private void UpdateJuiceBarUnlock()
        {
            // The room name is resolved outside the try so the catch can include it in the log. An
            // exception thrown here is not caught by this method.
            var roomName = RoomManager.GetRoomNameOfType(RoomType.JuiceBar);
            try
            {
                if (roomName == null)
                {
                    return;
                }

                // Only the JuiceBarRoom's skip timer is consulted; a running timer schedules the
                // unlock with the localized header built from the room name.
                var timer = RoomManager.Get<JuiceBarRoom>().Skippable;
                if (timer != null && timer.TimeLeft > 0)
                {
                    Presenter.SetNotification("Unlocked" + roomName,
                        DateTime.UtcNow + TimeSpan.FromSeconds(timer.TimeLeft), true,
                        Loc.Get("unlock" + roomName + "Header"));
                }
                else
                {
                    Presenter.CancelLocalNotification("Unlocked" + roomName, true, true);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set '{0}' notification: {1}.", "Unlocked" + roomName, e);
            }
        }

        private void UpdateJuiceBarOrders()
        {
            try
            {
                // Returns early without cancelling when the feature is unavailable or there are no
                // orders. It relies on the clear done before this call in OnApplicationPause.
                if (!LogicJuiceBar.CanUseMyFeature.CanUse || LogicJuiceBar.Orders == null || LogicJuiceBar.Orders.Count <= 0)
                {
                    return;
                }

                // The order that finishes last decides the time of the "all orders complete"
                // notification; orders without a running timer are ignored.
                var order = LogicJuiceBar.Orders
                    .Where(o => o.Time != null && o.Time.SecondsToFinish > 0)
                    .OrderByDescending(o => o.Time.TimeEnd)
                    .FirstOrDefault();

                if (order != null)
                {
                    Presenter.SetNotification("JuiceBarAllOrdersComplete", DateTime.UtcNow + TimeSpan.FromSeconds(order.Time.SecondsToFinish), true);
                }
                else
                {
                    Presenter.CancelLocalNotification("JuiceBarAllOrdersComplete", true, true);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'JuiceBarAllOrdersComplete' notification: {0}.", e);
            }
        }

        private void UpdateWheelOfFortune()
        {
            try
            {
                // Cancels first and then sets only when the timer is still running, so a missing
                // or finished timer leaves the key cancelled.
                Presenter.CancelLocalNotification("WheelOfFortuneAvailable", true, true);
                var now = DateTime.UtcNow;
                if (LogicWheelOfFortune.Timer != null && LogicWheelOfFortune.Timer.SecondsToFinish > 0)
                {
                    Presenter.SetNotification("WheelOfFortuneAvailable", now + TimeSpan.FromSeconds(LogicWheelOfFortune.Timer.SecondsToFinish), true);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'WheelOfFortuneAvailable' notification: {0}.", e);
            }
        }

        private void UpdateDailyActive()
        {
            try
            {
                // Cancelled before the null check so that a missing remainder-day list still
                // clears any earlier DailyActive reminders.
                Presenter.CancelLocalNotification("DailyActive", true, true);
                if (DataTables.instance.balanceData.Notifications.dailyActiveRemainderDays == null)
                {
                    return;
                }

                var now = DateTime.UtcNow;
                // One SetNotification call is made for each positive day value, all under the same
                // key and with false as the third argument. For example, days [1, 3, 7] give calls
                // at now+1d, now+3d and now+7d. Zero or negative entries are skipped.
                foreach (var day in DataTables.instance.balanceData.Notifications.dailyActiveRemainderDays)
                {
                    if (day > 0)
                    {
                        Presenter.SetNotification("DailyActive", now + TimeSpan.FromDays(day), false);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'DailyActive' notification: {0}.", e);
            }
        }

        private void UpdateCareeristEnergyRestored()
        {
            try
            {
                // Among careerists below max energy with a pending restore, it picks the one whose
                // next restore tick is soonest. That is not necessarily the one that becomes full
                // soonest. With no match, it returns without cancelling.
                var careerist = PersonaManager.GetAll<Careerist>()?
                    .Where(t => t.Energy.Value < t.Energy.MaxValue && t.Energy.TimeTillNextRestore.HasValue)
                    .OrderBy(t => t.Energy.TimeTillNextRestore.Value)
                    .FirstOrDefault();

                if (careerist == null)
                {
                    return;
                }
                
                var timeLeft = TimeSpan.Zero;
                if (careerist.Energy.TimeTillNextRestore.HasValue)
                {
                    timeLeft += careerist.Energy.TimeTillNextRestore.Value;
                }
                // The Value + 1 counts the pending tick already added above. Example: Max 5, Value
                // 2, next tick in 30s, restore 60s gives fullRestoresLeft = 5 - 3 = 2, so 30 + 120
                // = 150s. A remaining exercise of 40s then makes it 190s.
                var fullRestoresLeft = careerist.Energy.MaxValue - (careerist.Energy.Value + 1);
                for (var i = 0; i < fullRestoresLeft; i++)
                {
                    timeLeft += TimeSpan.FromSeconds(careerist.CareerConfig.Energy.RestoreEnergySeconds);
                }
                // Remaining training time is added last, so the notification is pushed back until
                // the careerist is both restored and idle.
                var exercisesDuration = GetCareeristExercisesDuration(careerist);
                if (exercisesDuration.HasValue)
                {
                    timeLeft += exercisesDuration.Value;
                }
                
                Presenter.SetNotification("CareeristEnergyRestored", DateTime.UtcNow + timeLeft, true, careerist.Person.Name);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'CareeristEnergyRestored' notification: {0}.", e);
            }
        }
        
        private void UpdateCareeristFinishedExercises()
        {
            try
            {
                // Chooses the careerist with the longest remaining training. The duration helper
                // is evaluated again in the filter, the sort and the fire-time calculation.
                var careerist = PersonaManager.GetAll<Careerist>()?
                    .Where(t => GetCareeristExercisesDuration(t).HasValue)
                    .OrderByDescending(t => GetCareeristExercisesDuration(t).Value.TotalMilliseconds)
                    .FirstOrDefault();

                if (careerist == null)
                {
                    return;
                }
                
                Presenter.SetNotification("CareeristFinishedExercises", DateTime.UtcNow + GetCareeristExercisesDuration(careerist).Value, true, careerist.Person.Name);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception while trying to set 'CareeristFinishedExercises' notification: {0}.", e);
            }
        }

        /// <summary>
        /// A training sequence takes precedence, and its TimeLeft is returned whenever one exists.
        /// Otherwise the current exercise duration is used. Callers treat a null result as "not
        /// training".
        /// </summary>
        private TimeSpan? GetCareeristExercisesDuration(Careerist careerist)
        {
            if (careerist.TrainingSequence != null)
            {
                return careerist.TrainingSequence.TimeLeft;
            }
            return careerist.CurrentExerciseDuration;
        }

        /// <summary>
        /// Performs no work; notifications are built only from OnApplicationPause.
        /// </summary>
        public override void OnGameStarted(GameStartedData startedData)
        {
        }

        /// <summary>
        /// Listener attached to LevelUpSignal in Start; the body performs no work, so level-ups do
        /// not affect scheduling.
        /// </summary>
        private void OnLevelUp(int level)
        {
        }

        #endregion
    }
}
