/*
 * Turns one rank-achievement task into the text, progress fraction, hint and icon that the UI
 * displays. Every property is recomputed from the task on each read, so the formatter always
 * reflects the task's current state and stores nothing beyond its two constructor arguments.
 * Localization keys are built from the task type's enum name plus a suffix such as "Header" or
 * "Message". The sport room view supplies only the icons for room-opening tasks.
 */
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.Rooms.LinearExpandRoom;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades {
    public class RankAchievementTaskFormatter {
        private LogicRankAchievementsTask task;
        private LinearExpandRoomView sportRoom;

        public string title => GetTitle();
        public string subTitle => GetSubTitle();
        public string steps => GetSteps();
        public float progress => GetProgress();
        public string hintTitle => title;
        public string hintDesc => GetHint();
        public Sprite icon => GetIcon();

        public RankAchievementTaskFormatter(LogicRankAchievementsTask task, LinearExpandRoomView sportRoom) {
            this.task = task;
            this.sportRoom = sportRoom;
        }

        /// <summary>
        /// Returns text in the form "current/total". OpenSportRoom tasks and tasks with a goal of 0
        /// get an empty string. A completed task always shows goal/goal. Otherwise, for example, an
        /// Iteration task with goal 5 and 3 steps completed gives "3/5".
        /// </summary>
        private string GetSteps() {
            if (task.type == RankAchievementType.OpenSportRoom) return "";
            int current = 0;
            int total = task.data.task.goal;
            if (total == 0) return string.Empty;
            if (task.completed) return total + "/" + total;

            // Iteration tasks count the steps they have completed. All other task types measure
            // progress by the current level the task reports.
            if (task.data.type == RankAchievementsTaskData.TaskType.Iteration )
                current = task.data.stepsCompleted;
            else
                current = task.GetCurrentLevel();
            
            return current + "/" + total;
        }

        private float GetProgress() {
            // Completion is checked first, so a finished OpenSportRoom task reports 1 instead of
            // 0.
            if (task.completed) return 1f;
            if (task.type == RankAchievementType.OpenSportRoom) {
                return 0;
            }
            if (task.data.type == RankAchievementsTaskData.TaskType.Iteration)
                return task.data.stepsCompleted / (float) task.data.task.goal;
            
            // For example, a current level of 2 against a goal of 4 gives 0.5.
            return task.GetCurrentLevel() / (float) task.data.task.goal;
        }        
        
        /// <summary>
        /// The goal doubles as the room number. Only rooms 2 and 3 have header keys; any other
        /// value logs an error and falls back to "Room #" plus the number.
        /// </summary>
        private string LocalizedRoomName() {
            if (task.data.task.goal == 2) return Loc.Get("unlockSportClubRoom2Header");
            if (task.data.task.goal == 3) return Loc.Get("unlockSportClubRoom3Header");
            
            Debug.LogError("No localization name for sport room " + task.data.task.goal);
            return "Room #" + task.data.task.goal;
        }

        public string GetTitle() {
            // For example, the key is the enum name followed by "Header", such as
            // "BuyEquipHeader".
            return Loc.Get(task.type + "Header");
        }

        public string GetSubTitle() {
            // The localized message is used as a format string, and each case fills in its
            // placeholders. For BuyEquip, task.id is an estate type id. For BuyTree, it indexes
            // the fruit tree table.
            string descriptionText = Loc.Get(task.type + "Message");
            try {
                switch (task.type) {
                    case RankAchievementType.OpenSportRoom:
                        return string.Format(descriptionText, LocalizedRoomName());
                    case RankAchievementType.BuyEquip:
                        return string.Format(descriptionText, task.data.task.goal, LocalizedEquipName(task.id));
                    case RankAchievementType.MakeJuice:
                        return string.Format(descriptionText, task.data.task.goal, task.parameter.AsStorableType().Name());
                    case RankAchievementType.HarvestFruits:
                        return string.Format(descriptionText, task.data.task.goal, task.parameter.AsStorableType().Name());
                    case RankAchievementType.BuyTree:
                        return string.Format(descriptionText, Loc.Get("JuiceBarFruitTree_" + DataTables.instance.fruitTrees[task.id].name));
                    default:
                        // Only messages that contain a placeholder are formatted with the goal;
                        // all others are returned as they are.
                        return descriptionText.Contains("{") 
                            ? string.Format(descriptionText, task.data.task.goal)
                            : descriptionText;
                }
            } catch (System.Exception) {
                // Any exception, whether from a placeholder the arguments cannot fill or from a
                // failed table lookup, falls back to the unformatted message.
                return descriptionText;
            }
        }

        public string LocalizedEquipName(int id) {
            var estateTypes = DataTables.instance.estateTypes;
            // An unknown id logs an error and returns the id itself as text.
            if (estateTypes.ContainsKey(id)) {
                return Loc.Get(estateTypes[id].locNameId);
            }
            Debug.LogError("LocalizedEquipName wrong id " + id);
            return id.ToString();
        }
        
        private string LocalizedJuiceName(int idx) {
            if(DataTables.instance.juiceRecipes.Length > idx) {
                JuiceRecipesTableData rData = DataTables.instance.juiceRecipes[idx];
                return Loc.Get(rData.loc_id);
            } else return "WRONG IDX";            
        }
        
        private string GetHint() {
            // Matches on task.data.task.type, not task.type. Only these five types have their own
            // hint key; every other type gets the general hint.
            if (task.data.task.type == RankAchievementType.OpenSportClub) return Loc.Get("OpenSportClubHint");
            if (task.data.task.type == RankAchievementType.BuySportsmen) return Loc.Get("BuySportsmenHint");
            if (task.data.task.type == RankAchievementType.SellSportsmen) return Loc.Get("SellSportsmenHint");
            if (task.data.task.type == RankAchievementType.ReachStyle) return Loc.Get("ReachStyleHint");
            if (task.data.task.type == RankAchievementType.WatchAd) return Loc.Get("WatchAdHint");
            
            return Loc.Get("GeneralAchievementHint");
        }

        private Sprite GetIcon() {
            switch (task.type) {
                case RankAchievementType.OpenSportRoom:
                    Sprite[] roomIcons = sportRoom.expandAvailableIcons;
                    // Room numbers start at 1, so a goal of 2 selects roomIcons[1]. A goal past
                    // the end of the array gives no icon.
                    int idx = task.data.task.goal - 1;
                    if (idx < roomIcons.Length) return roomIcons[idx];
                    return null;
                case RankAchievementType.HarvestFruits:
                case RankAchievementType.MakeJuice:
                    return task.parameter.AsStorableType().GetIcon();
                case RankAchievementType.CompleteJuiceQuest:
                    // Juice quest tasks always show the apple juice icon.
                    return Storable.OfType<AppleJuice>().GetIcon();
                default:
                    RankAchievementIconList.RankAchievementItemDesc[] icons = SingletonResource<GUICollections>.instance.rankAchievementIconList.items;
                    // The icon list is indexed by the enum's integer value. Types beyond the end
                    // of the list get null.
                    if((int)task.type < icons.Length) return icons[(int)task.type].sprite;
                    return null;
            }  
        }
    }
}
