/*
 * Turns a rank achievement task into display data: a title, a subtitle, a step counter, a progress
 * fraction, hint text and an icon. Each property recomputes its value on every read from the
 * wrapped task, Loc.Get, DataTables and GUICollections. Title and subtitle keys are the task
 * type's enum name plus "Header" or "Message". The sport room view is read only to pick icons for
 * OpenSportRoom tasks.
 */
using System.Collections.Generic;
using UnityEngine;

using GalraLio.MyGym.Data.DataDispatcher;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.View.Rooms.LinearExpandRoom;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.CustomAssets.Lists;

using GalraLio.MyGym.Core.Assets;
using RankAchievement = GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym;


namespace GalraLio.MyGym.Presentation.Facades
{
    public class RankAchievementTaskFormatter
    {
        /// <summary>
        /// Set once by the constructor. Every getter reads task.type, task.data and task.id from it
        /// at call time, so the results follow the task's latest state.
        /// </summary>
        private LogicRankAchievementsTask task;
        private LinearExpandRoomView sportRoom;

        public RankAchievementTaskFormatter(LogicRankAchievementsTask task, LinearExpandRoomView sportRoom)
        {
            this.task = task;
            this.sportRoom = sportRoom;
        }

        public string title { get { return GetTitle(); } }
        public string subTitle { get { return GetSubTitle(); } }
        public string steps { get { return GetSteps(); } }
        public float progress { get { return GetProgress(); } }
        public string hintTitle { get { return title; } }
        public string hintDesc { get { return GetHint(); } }
        public Sprite icon { get { return GetIcon(); } }



        /// <summary>
        /// OpenSportRoom tasks and a goal of 0 give an empty string. A completed task always shows
        /// goal/goal, whatever its stored count. Iteration tasks count stepsCompleted and all other
        /// tasks use the current level. Example: goal 10 with stepsCompleted 4 gives "4/10".
        /// </summary>
        private string GetSteps()
        {
            if (task.type == RankAchievement.RankAchievementType.OpenSportRoom)
            {
                return string.Empty;
            }

            int current_step = 0;
            int goal_steps = task.data.task.goal;

            if (goal_steps == 0)
            {
                return string.Empty;
            }

            if (task.completed)
            {
                return goal_steps + "/" + goal_steps;
            }

            if (task.data.type == RankAchievementsTaskData.TaskType.Iteration)
            {
                current_step = task.data.stepsCompleted;
            }
            else
            {
                current_step = task.GetCurrentLevel();
            }

            return current_step.ToString() + "/" + goal_steps.ToString();
        }

        /// <summary>
        /// The completed check runs before the type check, so a completed OpenSportRoom task
        /// reports 1 and an open one reports 0. Other tasks divide their count by the goal, as in
        /// GetSteps. Example: 4 of 10 gives 0.4.
        /// </summary>
        private float GetProgress()
        {
            if (task.completed) {
                return 1.0f;
            }
            if (task.type == RankAchievement.RankAchievementType.OpenSportRoom)
            {
                return 0;
            }
            if (task.data.type == RankAchievementsTaskData.TaskType.Iteration)
            {
                return ((float)task.data.stepsCompleted) / ((float)task.data.task.goal);
            }
            
            return ((float)task.GetCurrentLevel()) / ((float)task.data.task.goal);
        }

        /// <summary>
        /// Only goals 2 and 3 have localization keys. Any other goal logs an error and falls back
        /// to plain text; for example, goal 4 gives "Room #4".
        /// </summary>
        private string LocalizedRoomName()
        {
            if (task.data.task.goal == 2)
            {
                return Loc.Get("unlockSportClubRoom2Header"); 
            }
            if (task.data.task.goal == 3)
            {
                return Loc.Get("unlockSportClubRoom3Header");
            }
            
            Debug.LogError("No localization name for sport room " + task.data.task.goal.ToString());
            return "Room #" + task.data.task.goal.ToString();
        }

        public string GetTitle()
        {
            return Loc.Get(task.type.ToString() + "Header");
        }
        /// <summary>
        /// The localized message is a format string, and the arguments passed depend on the task
        /// type: room name; goal plus equipment, juice or resource name; or tree name. Types not
        /// listed here are formatted with the goal only when the text contains "{". Otherwise the
        /// raw text is returned unchanged.
        /// </summary>
        public string GetSubTitle()
        {
            string raw = Loc.Get(task.type.ToString() + "Message");
            if (task.type == RankAchievement.RankAchievementType.OpenSportRoom)
            {
                    return string.Format(raw, LocalizedRoomName());
            }
            if (task.type == RankAchievement.RankAchievementType.BuyEquip)
            {
                return string.Format(raw, task.data.task.goal, LocalizedEquipName(task.id));
            }
            if (task.type == RankAchievement.RankAchievementType.MakeJuice)
            {
                return string.Format(raw, task.data.task.goal, LocalizedJuiceName(task.id));
            }
            if (task.type == RankAchievement.RankAchievementType.HarvestFruits)
            {
                // The task id is shifted by 20 into ResourceType, and that enum member's name is
                // used as the localization key. GetIcon uses the same +20 offset for
                // HarvestFruits.
                return string.Format(raw, task.data.task.goal, Loc.Get(((ResourceType)(task.id + 20)).ToString()));
                
            }
            if (task.type == RankAchievement.RankAchievementType.BuyTree)
            {
                // fruitTrees is indexed directly by task id, and the tree's name is appended to a
                // fixed key prefix.
                return string.Format(raw, Loc.Get(@"JuiceBarFruitTree_" + DataTables.instance.fruitTrees[task.id].name));
            }
            if (raw.Contains(@"{"))
            {
                return string.Format(raw, task.data.task.goal);
            }

            return raw;
        }

        /// <summary>
        /// Looks the id up in the estate type table. An unknown id logs an error and returns the id
        /// as text, so the subtitle still formats.
        /// </summary>
        public string LocalizedEquipName(int id)
        {
            Dictionary<int, EstateType> estateTableDictionary = DataTables.instance.estateTypes;
            if (estateTableDictionary.ContainsKey(id))
            {
                return Loc.Get(estateTableDictionary[id].locNameId);
            }

            Debug.LogError("LocalizedEquipName wrong id " + id.ToString());
            return id.ToString();
        }

        /// <summary>
        /// An index past the end of the recipe table returns a fixed marker string instead of
        /// throwing.
        /// </summary>
        private string LocalizedJuiceName(int idx)
        {
            if (DataTables.instance.juiceRecipes.Length <= idx)
            {
                return "WRONG IDX";
            }

            var recipe = DataTables.instance.juiceRecipes[idx];
            return Loc.Get(recipe.loc_id);
        }
        
        /// <summary>
        /// Branches on task.data.task.type, not task.type as the other methods do. Types without a
        /// dedicated key share the general hint.
        /// </summary>
        private string GetHint()
        {
            if (task.data.task.type == RankAchievement.RankAchievementType.OpenSportClub)
            {
                return Loc.Get("OpenSportClubHint");
            }
            if (task.data.task.type == RankAchievement.RankAchievementType.BuySportsmen)
            {
                return Loc.Get("BuySportsmenHint");
            }
            if (task.data.task.type == RankAchievement.RankAchievementType.SellSportsmen)
            {
                return Loc.Get("SellSportsmenHint");
            }
            if (task.data.task.type == RankAchievement.RankAchievementType.ReachStyle)
            {
                return Loc.Get("ReachStyleHint");
            }
            if (task.data.task.type == RankAchievement.RankAchievementType.WatchAd)
            {
                return Loc.Get("WatchAdHint");
            }
            return Loc.Get("GeneralAchievementHint");
        }

        /// <summary>
        /// OpenSportRoom takes its icon from the room view: goal n picks expandAvailableIcons[n-1],
        /// so goal 2 gives index 1, and a goal past the list gives null. Juice, fruit and tree
        /// tasks index the storage icon list at fixed offsets from task.id. All other types index
        /// rankAchievementIconList by their enum's integer value and return null when that value is
        /// out of range.
        /// </summary>
        private Sprite GetIcon()
        {
            var items = SingletonResource<GUICollections>.instance.storageIcons.items;
            switch (task.type)
            {
                case RankAchievement.RankAchievementType.OpenSportRoom:
                {
                    Sprite[] list = sportRoom.expandAvailableIcons;
                    int idx = task.data.task.goal - 1;

                    if (idx < list.Length)
                    {
                        return list[idx];
                    }

                    return null;
                }

                case RankAchievement.RankAchievementType.MakeJuice:
                    return items[26 + task.id].sprite;
                
                case RankAchievement.RankAchievementType.HarvestFruits:
                case RankAchievement.RankAchievementType.BuyTree:
                    return items[20 + task.id].sprite;
                    
                case RankAchievement.RankAchievementType.CompleteJuiceQuest:
                    return items[26].sprite;
                
                default:
                    RankAchievementIconList.RankAchievementItemDesc[] iconArray = SingletonResource<GUICollections>.instance.rankAchievementIconList.items;
                    if ((int)task.type < iconArray.Length)
                    {
                        return iconArray[(int)task.type].sprite;
                    }

                    return null;
            }            
        }
    }
}
