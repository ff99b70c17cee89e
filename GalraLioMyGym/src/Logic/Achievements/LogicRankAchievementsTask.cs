/*
 * Tracks one rank achievement task over its stored RankAchievementsTaskData. It decides completion
 * by comparing the task's goal either with a step counter kept in that data or with a live value
 * read from the injected game services. GetCurrentLevel maps each achievement type to one such
 * live value, and GetCompleted picks which of the two to compare. Callers feed counted progress
 * through CompleteSteps, which notifies the owner via the callback given to the constructor once
 * the task is complete. Completion is recomputed on every read of completed rather than cached.
 */
using System;
using GalraLio.MyGym.Data;
using RankAchievement = GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Achievements
{
    public class LogicRankAchievementsTask
    {
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public LogicSportsmen LogicSportsmen { get; set; }
        [Inject] public LogicJuiceBar LogicJuiceBar { get; set; }

        public RankAchievementsTaskData data { get; private set; }
        public bool completed => GetCompleted();
        /// <summary>
        /// The setter ignores the assigned value: any assignment marks the data as claimed, so the
        /// flag cannot be cleared through this property.
        /// </summary>
        public bool claimed { get => data.claimed; set => data.claimed = true; }
        public bool completedAndClaimed => completed && claimed;
        public RankAchievement.RankAchievementType type => data.task.type;
        public int id => data.task.id;
        public string parameter { get; set; }
        /// <summary>
        /// Never below 1: a configured reward of 0 or less is paid as 1.
        /// </summary>
        public int reward => Math.Max(data.task.reward, 1);
        
        /// <summary>
        /// Invoked with this task when CompleteSteps finds it complete; a null callback is logged
        /// as an error instead.
        /// </summary>
        public System.Action<LogicRankAchievementsTask> OnComplete_Callbak;

        public LogicRankAchievementsTask(RankAchievementsTaskData data, System.Action<LogicRankAchievementsTask> OnComplete)
        {
            this.data = data;
            OnComplete_Callbak = OnComplete;
        }

        /// <summary>
        /// Reads have a side effect for BuyEquip: a live count reaching the goal is written into
        /// stepsCompleted, so the task stays complete later. Example: goal 3 with a live count of 4
        /// stores 4 and returns true; if the count later drops to 2, the stored 4 still satisfies
        /// the goal.
        /// </summary>
        private bool GetCompleted()
        {
            int goal = data.task.goal;

            if (data.task.type == RankAchievement.RankAchievementType.BuyEquip)
            {
                if (goal <= GetCurrentLevel())
                {
                    data.stepsCompleted = GetCurrentLevel();
                    return true;
                }
                return goal <= data.stepsCompleted;
            }
            else
            {
                // A goal of 0 or less never completes for the other types. Iteration tasks compare
                // the accumulated steps; all other tasks compare the live value from
                // GetCurrentLevel.
                if (goal > 0)
                {
                    if (data.type == RankAchievementsTaskData.TaskType.Iteration)
                    {
                        if (goal <= data.stepsCompleted)
                            return true;
                    }
                    else
                    {
                        if (goal <= GetCurrentLevel())
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Steps are added only for Iteration tasks; for other types the call just re-checks the
        /// live state and reports completion if reached.
        /// </summary>
        public void CompleteSteps(int steps)
        {
            if(data.type == RankAchievementsTaskData.TaskType.Iteration)
                data.stepsCompleted+= steps;

            if(completed)
                OnComplete();
        }

        private void OnComplete() {
            // Completion is evaluated again here, which re-reads live values and may update
            // stepsCompleted for BuyEquip.
            if (completed) {
                if (OnComplete_Callbak != null)
                    OnComplete_Callbak(this);
                else
                    Debug.LogError("LogicRankAchievementsTask OnComplete_Callbak == null");
            } else {
                Debug.LogError("trying to comple uncompleted rank achievement task");
            }
        }

        public int GetCurrentLevel()
        {
            switch (type)
            {
                case RankAchievement.RankAchievementType.ExpandGym:
                    // Offsets the club's expand level by 5, so expand level 7 reports 2.
                    return GetRoomExpandStage(RoomType.Club) - 5;
                case RankAchievement.RankAchievementType.ReachLevel:
                    return PlayerProfile.level;
                case RankAchievement.RankAchievementType.ReachStyle:
                    return GetRoomStyle(RoomType.Club);
                case RankAchievement.RankAchievementType.GetDailyBonusDay:
                    return GetDailyBonusDay();
                case RankAchievement.RankAchievementType.ExpandStorage:
                    return GetStorageCapacity();
                    
                case RankAchievement.RankAchievementType.OpenSportClub:
                    return GetRoomExpandStage(RoomType.SportClub) > 0 ? 1 : 0;
                case RankAchievement.RankAchievementType.OpenSportRoom:
                    return GetRoomExpandStage(RoomType.SportClub);
                case RankAchievement.RankAchievementType.ExpandSportbench:
                    return GetSportsmenCapacity();
                    
                case RankAchievement.RankAchievementType.BuyEquip:
                    // Counts training equipment with this id first and, only when none is found,
                    // counts sport equipment with the same id.
                    var count = GetEquipCount(id);
                    if (count == 0)
                        count = GetEquipCount(id, EstateType.Subtype.Sport);
                    return count;
                case RankAchievement.RankAchievementType.BuyEquipTotal:
                    return GetEquipCount(-1);
                case RankAchievement.RankAchievementType.BuyDecorTotal:
                    var staticDecorCount = GetEquipCount(-1, EstateType.Subtype.Decor);
                    var activeDecorCount = GetEquipCount(-1, EstateType.Subtype.ActiveDecor);
                    return staticDecorCount + activeDecorCount;
                    
                case RankAchievement.RankAchievementType.BuyTree:
                    return GetTreeAvailability(id) ? 1 : 0;
                case RankAchievement.RankAchievementType.EarnCoins:
                // These types have no live value; with a positive goal they can complete only
                // through stepsCompleted on an Iteration task.
                case RankAchievement.RankAchievementType.CompleteDailyActivitiesTotal:
                case RankAchievement.RankAchievementType.TrainVisitors:
                case RankAchievement.RankAchievementType.GetDailyBonus:
                case RankAchievement.RankAchievementType.WatchAd:
                    return 0;
            }

            return 0;
        }

        /// <summary>
        /// An id of -1 asks the equipment manager for the total over all items of the subtype;
        /// other ids must exist in the estate type table, else the count is 0.
        /// </summary>
        private int GetEquipCount(int id, EstateType.Subtype type = EstateType.Subtype.Training)
        {
            if (id == -1)
            {
                //total count
                return EquipmentManager.GetEquipmentsCount(id, type);
            }
            else
            {
                var estateTypes = DataTables.instance.estateTypes;
                if (estateTypes.ContainsKey(id))
                {
                    if (type == EstateType.Subtype.Sport)
                    {
                        // Sport equipment excludes locked entries: 5 in total with 2 locked counts
                        // as 3.
                        int totalCount = EquipmentManager.GetEquipmentsCount(id, type);
                        int lockedCount = EquipmentManager.GetEquipmentsCount(id, type,
                            states: EquipmentState.Locked);
                        return totalCount - lockedCount;
                    }
                    else
                    {
                        return EquipmentManager.GetEquipmentsCount(id, type);
                    }
                }
                else return 0;
            }
        }

        private int GetRoomExpandStage(RoomType room)
        {
            return RoomManager.Get(room).ExpandLevel;
        }

        private int GetRoomStyle(RoomType room) {
            RoomCapacity roomCapacity = RoomManager.RoomCapacity;
            // Converts the room's total style points into a style level through the room capacity
            // rules.
            return roomCapacity.GetStyleLevel(roomCapacity.GetTotalStylePoints(room));
        }

        private int GetDailyBonusDay()
        {
            DailyBonusLogic db = LogicQuests.DailyBonus;
            // Reports day 0 while the daily bonus is not yet available at the player's level.
            return db.IsAvailableByLevel() ? db.currentDay : 0;
        }


        private int GetStorageCapacity()
        {
            return Storage.Capacity;
        }

        private int GetSportsmenCapacity()
        {
            return LogicSportsmen.GetSportsmenCapacity();
        }

        private bool GetTreeAvailability(int idx)
        {
            return LogicJuiceBar.IsTreeAvailable(idx);
        }
    }
}
