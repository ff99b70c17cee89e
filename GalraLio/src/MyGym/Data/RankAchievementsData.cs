/*
 * Holds rank achievement progress: the current rank and one record per task, each pairing table
 * data with completed steps and a claimed flag. A task counts as Level or Iteration depending on
 * whether its type is in a static set of twelve level-style types, which the first constructed
 * task fills.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.RankAchievement;

namespace GalraLio.MyGym.Data
{
    public class RankAchievementsData
    {
        /// <summary>
        /// Rank numbering starts at 1.
        /// </summary>
        public int currentRank = 1;
        public List<RankAchievementsTaskData> tasksData = new List<RankAchievementsTaskData>();
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class RankAchievementsTaskData
    {
        public enum TaskType { Level, Iteration }

        [JsonProperty]
        public RankAchievementTableData task;
        [JsonProperty]
        public int stepsCompleted;
        [JsonProperty]
        public bool claimed;

        /// <summary>
        /// Example: a task of type ReachLevel is Level, and any type outside the twelve registered
        /// ones is Iteration. It has no JsonProperty, so it is derived on each read and never
        /// saved.
        /// </summary>
        public TaskType type
        {
            get { return levelTasks.ContainsKey(task.type) ? TaskType.Level : TaskType.Iteration; }
        }

        public RankAchievementsTaskData()
        {
            InitLevelTasks();
        }

        private void InitLevelTasks()
        {
            // The table is static, so only the first constructed task fills it. Later tasks return
            // here, which keeps Dictionary.Add from throwing on duplicate keys.
            if (levelTasks.Count > 0) 
                return;
            
            levelTasks.Add(RankAchievementType.ExpandGym, true);
            levelTasks.Add(RankAchievementType.ReachLevel, true);
            levelTasks.Add(RankAchievementType.ReachStyle, true);
            levelTasks.Add(RankAchievementType.GetDailyBonusDay, true);
            levelTasks.Add(RankAchievementType.ExpandStorage, true);
            levelTasks.Add(RankAchievementType.OpenSportClub, true);
            levelTasks.Add(RankAchievementType.OpenSportRoom, true);
            levelTasks.Add(RankAchievementType.ExpandSportbench, true);
            levelTasks.Add(RankAchievementType.BuyEquip, true);
            levelTasks.Add(RankAchievementType.BuyEquipTotal, true);
            levelTasks.Add(RankAchievementType.BuyDecorTotal, true);
            levelTasks.Add(RankAchievementType.BuyTree, true);
        }
        
        // all other tasks are Iteration types
        private static Dictionary<RankAchievementType, bool> levelTasks = new Dictionary<RankAchievementType, bool>();
    }
}
