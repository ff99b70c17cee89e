/*
 * Builds DailyQuest objects from the DailyQuestSettings tables. Create returns the configured
 * starter quests plus one generated quest when the quest list is empty, and otherwise the
 * requested number of generated quests; ReCreateQuest rerolls an existing quest, keeping its
 * complexity and grade and keeping BackPack as BackPack. GenerateQuestData turns a grade config's
 * JOp-tagged rules into a goal, a related id, an exercise or equipment, and coin, experience and
 * resource rewards, with Lerp goals scaled by a level-based multiplier. RndQuestType picks the
 * type in a fixed order of priority, then falls back to a shuffled pool of level-unlocked types.
 * Slot counts come from QuestAmountUnlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{

    public class DailyQuestGenerator : IDailyQuestGenerator
    {
        #region ACCESSORS
        
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }
        
        [Inject]
        public RewardModifiersFactory<DailyQuest> RewardModifiersFactory { get; set; }

        #endregion

        /// <summary>
        /// One slot more than there are unlock entries; for example, unlocks [5, 10, 15] give 4.
        /// </summary>
        public int MaxDailyQuests => questUnlocks.Count + 1;

        private List<DailyQuest> ExistingQuests => LogicQuests.DailyQuests.Quests;
        /// <summary>
        /// A new list is built from the table on every access.
        /// </summary>
        private List<int> questUnlocks => DataTables.DailyQuestSettings.QuestAmountUnlocks.ToList();
        
        public DailyQuest ReCreateQuest(DailyQuest quest)
        {
            // BackPack quests are recreated as BackPack; every other type is drawn again by
            // RndQuestType, while complexity and grade carry over.
            var questData = GenerateQuestData(quest.DailyQuestType == DailyQuestType.BackPack ? DailyQuestType.BackPack : RndQuestType(), quest.Complexity, quest.Grade);
            var modifiers = RewardModifiersFactory.CreateListFor(questData);

            return DailyQuest.Create(questData, modifiers);
        }

        public IEnumerable<DailyQuest> Create(int count)
        {
            // Starter path, taken only when no quests exist. Each starter config is built with
            // complexity 0.1, grade 0 and the config's grade-0 settings, then one generated quest
            // is appended; count is ignored here.
            if (ExistingQuests.Count == 0)
            {
                foreach (var config in DataTables.DailyQuestSettings.StartedQuestConfigs)
                {
                    var questData = GenerateQuestData(config.Type, 0.1f, 0, config.GetQuestGradeConfig(0));
                    var modifiers = RewardModifiersFactory.CreateListFor(questData);

                    yield return DailyQuest.Create(questData, modifiers);
                }

                yield return GenerateOneSimpleQuest();
                yield break;
            }

            for (int i = 0; i < count; i++)
                yield return GenerateOneSimpleQuest();
        }

        private DailyQuest GenerateOneSimpleQuest()
        {
            // Complexity rises with the number of quests at the moment each quest is generated,
            // which for this iterator is when the consumer pulls it. Example: MaxDailyQuests 4 and
            // 1 existing quest gives (1/4) * 2 = 0.5; with none, 0.25.
            var complexity = (1f / MaxDailyQuests) * (ExistingQuests.Count + 1);
            var questData = GenerateQuestData(RndQuestType(), complexity, 0);
            var modifiers = RewardModifiersFactory.CreateListFor(questData);

            var quest = DailyQuest.Create(questData, modifiers);

            return quest;
        }

        /// <summary>
        /// Each Multiplier entry is read as [level threshold, multiplier], and the entry with the
        /// smallest threshold strictly above the player's level wins. Example: entries [10,1],
        /// [20,2], [30,3] at level 15 give 2; at level 30 or higher nothing qualifies and 1 is
        /// returned. On equal thresholds the first entry is kept.
        /// </summary>
        private int GetMultiplier()
        {
            var level = PlayerProfile.level;
            var multiplier = 1;
            var minMultiplierLvl = int.MaxValue;
            foreach (var jMath in DataTables.DailyQuestSettings.Multiplier)
            {
                var lvl = jMath.Data[0];
                if (level < lvl)
                {
                    if (minMultiplierLvl <= lvl)
                        continue;

                    minMultiplierLvl = lvl;
                    multiplier = jMath.Data[1];
                }
            }

            return multiplier;
        }

        private DailyQuestData GenerateQuestData(DailyQuestType type, float complexity, int grade, DailyQuestGradeConfig questConfig = null)
        {
            var multiplier = GetMultiplier();
            var data = new DailyQuestData
            {
                dailyQuestType = type,
                type = QuestType.Daily,
                complexity = complexity,
                Grade = grade
            };
            
            // Without an explicit config, the type's config for the given grade is looked up.
            if (questConfig == null)
            {
                questConfig = DataTables.DailyQuestSettings.GetConfig(type).GetQuestGradeConfig(data.Grade);
            }
            
            var goalMath = questConfig.Goal;

            if (questConfig.Related != null)
            {
                // Random stores a random exercise type id. Range draws relatedId from Data[0] up
                // to but not including Data[1], as UnityEngine.Random.Range does for ints, and
                // replaces the goal rule with RelatedGoal at that index. The other cases leave
                // data unchanged.
                switch (questConfig.Related.A)
                {
                    case JOp.Random:
                        data.relatedId = (int)LogicQuests.exerciseEquipSelector
                            .GetRandomExerciseType(this.PlayerProfile.level);
                        break;
                    
                    case JOp.Lerp:
                        break;
                    
                    case JOp.Level:
                        break;
                    
                    case JOp.Range:
                        data.relatedId = UnityEngine.Random.Range(questConfig.Related.Data[0], questConfig.Related.Data[1]);
                        goalMath = questConfig.RelatedGoal[data.relatedId];
                        break;
                    
                    case JOp.Data:
                        break;
                }
            }

            // Data sets a fixed goal. Lerp interpolates the multiplied bounds by complexity and
            // truncates; for example, Data [10, 30] with multiplier 2 and complexity 0.5 gives
            // Lerp(20, 60, 0.5) = 40. Range draws from the bounds with the upper one excluded.
            // Level and Random leave iterationsGoal unset.
            switch (goalMath.A)
            {
                case JOp.Data:
                    data.iterationsGoal = goalMath.Data[0];
                    break;
                
                case JOp.Lerp:
                    data.iterationsGoal = (int)UnityEngine.Mathf.Lerp(multiplier * goalMath.Data[0], multiplier * goalMath.Data[1], complexity);
                    break;
                
                case JOp.Level:
                    break;
                
                case JOp.Range:
                    data.iterationsGoal = UnityEngine.Random.Range(goalMath.Data[0], goalMath.Data[1]);
                    break;
                
                case JOp.Random:
                    break;
            }

            if (questConfig.Exercise != null)
            {
                // Only Random fills the exercise, and its id overwrites any relatedId set from the
                // Related rule; enum values not listed throw.
                switch (questConfig.Exercise.A)
                {
                    case JOp.Data:
                        break;
                    
                    case JOp.Range:
                        break;
                    
                    case JOp.Lerp:
                        break;
                    
                    case JOp.Random:
                        data.exercise = LogicQuests.exerciseEquipSelector.GetRandomExercise(this.PlayerProfile.level);
                        data.relatedId = data.exercise.id;
                        break;
                    
                    case JOp.Level:
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Runs after the exercise step, so when both are set the equipment id ends up in
            // relatedId. Data indexes estateTypes by Data[0].
            if (questConfig.Equipment != null)
            {
                switch (questConfig.Equipment.A)
                {
                    case JOp.Data:
                        data.equipment = DataTables.estateTypes[questConfig.Equipment.Data[0]];
                        data.relatedId = data.equipment.id;
                        break;
                    
                    case JOp.Range:
                        break;
                    
                    case JOp.Lerp:
                        break;
                    
                    case JOp.Random:
                    case JOp.Level:
                        data.equipment = LogicQuests.exerciseEquipSelector.GetRandomEquipment(this.PlayerProfile.level);
                        data.relatedId = data.equipment.id;
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (questConfig.RewardCoins != null)
            {
                switch (questConfig.RewardCoins.A)
                {
                    case JOp.Data:
                        data.rewardCoins = questConfig.RewardCoins.Data[0];
                        break;
                    
                    case JOp.Range:
                        data.rewardCoins = UnityEngine.Random.Range(questConfig.RewardCoins.Data[0], questConfig.RewardCoins.Data[1]);
                        break;
                    
                    case JOp.Lerp:
                        break;
                    
                    case JOp.Random:
                        break;
                    
                    case JOp.Level:
                        // The player level is used as a 1-based row, clamped to the table length;
                        // for example, level 50 with 40 rows reads row index 39.
                        var levelDatas = DataTables.instance.playerLevels;
                        var properLevelId = UnityEngine.Mathf.Min(this.PlayerProfile.level, levelDatas.Length);
                        data.rewardCoins = levelDatas[properLevelId - 1].dailyquest_coins;
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (questConfig.RewardExp != null)
            {
                switch (questConfig.RewardExp.A)
                {
                    case JOp.Data:
                        data.rewardExp = questConfig.RewardExp.Data[0];
                        break;
                    
                    case JOp.Range:
                        data.rewardExp = UnityEngine.Random.Range(questConfig.RewardExp.Data[0], questConfig.RewardExp.Data[1]);
                        break;
                    
                    case JOp.Lerp:
                        break;
                    
                    case JOp.Random:
                        break;
                    
                    case JOp.Level:
                        var levelDatas = DataTables.instance.playerLevels;
                        var properLevelId = UnityEngine.Mathf.Min(this.PlayerProfile.level, levelDatas.Length);
                        // Same clamped 1-based row lookup as for coins, reading the experience
                        // column.
                        data.rewardExp = levelDatas[properLevelId - 1].dailyquest_exp;
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (questConfig.RewardResource != null)
            {
                // Each entry draws Amount times uniformly from its Types and counts the picks per
                // type. Unknown types become Drill. Example: Amount 3 over [Brick, Cement] might
                // give Brick 2 and Cement 1.
                foreach (var resource in questConfig.RewardResource)
                {
                    for (int i = 0; i < resource.Amount; i++)
                    {
                        var resourceType = resource.Types[UnityEngine.Random.Range(0, resource.Types.Length)];

                        if (resourceType.IsUnknown) resourceType = new Drill();
                        
                        if (data.rewardResource.ContainsKey(resourceType))
                        {
                            data.rewardResource[resourceType]++;
                        }
                        else
                        {
                            data.rewardResource[resourceType] = 1;
                        }
                    }
                }
            }

            return data;
        }

        public int GetQuestsCount(int level)
        {
            // Example: unlocks [1, 5, 10] at level 6 count 2 and return 3; at level 0 none count
            // and 0 is returned, with no extra slot.
            int count = questUnlocks.Count(slotUnlockLevel => slotUnlockLevel <= level);

            return count > 0 ? count + 1 : count;
        }

        public int SlotUnlockLevel(int slot)
        {
            // Slots past the unlock list return -1.
            if (slot > questUnlocks.Count - 1)
            {
                return -1;
            }

            return questUnlocks[slot];
        }

        private int GetTimeQuestReset(DailyQuestType questType)
        {
            return DataTables.DailyQuestSettings.GetConfig(questType).Reset;
        }

        private int GetDailyQuestMinLevel(DailyQuestType quest_)
        {
            return DataTables.DailyQuestSettings.GetConfig(quest_).Level;
        }

        private bool NotTimeQuestLimit(DailyQuestType type)
        {
            if (LogicQuests.DailyQuests.LastClaimed.TryGetValue(type, out var seconds))
            {
                // Stored values are compared as seconds counted on the DateTime tick scale. The
                // type is allowed once more than its Reset seconds have passed since the last
                // claim, or when it was never claimed.
                return TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds - seconds > GetTimeQuestReset(type);
            }

            return true;
        }

        /// <summary>
        /// The pool persists across calls and is refilled only once empty. Types already in the
        /// quest list are removed on every call, so repeated picks favour types not yet shown.
        /// </summary>
        private List<DailyQuestType> rndQuestTypes = new List<DailyQuestType>();
        
        private DailyQuestType RndQuestType()
        {
            // BackPack always comes first whenever no BackPack quest is in the list.
            if (!IsQuestTypeExist(DailyQuestType.BackPack))
            {
                return DailyQuestType.BackPack;
            }

            // ClaimDailyReward is offered only while the daily bonus is open, meaning the level is
            // reached and today's reward has not been accepted.
            if (!IsQuestTypeExist(DailyQuestType.ClaimDailyReward) && LogicQuests.DailyBonus.IsAvailable())
            {
                return DailyQuestType.ClaimDailyReward;
            }

            if (!IsQuestTypeExist(DailyQuestType.VideoAd)
                && GetDailyQuestMinLevel(DailyQuestType.VideoAd) <= this.PlayerProfile.level
                && NotTimeQuestLimit(DailyQuestType.VideoAd))
            {
                return DailyQuestType.VideoAd;
            }

            if (rndQuestTypes.Count == 0)
            {
                var fIterator = 0;
                // Underlying values from 0 up to the name count minus 4 are cast to the enum, so
                // only those values can enter the pool.
                var enumLen = Enum.GetNames(typeof(DailyQuestType)).Length - 3;
                do
                {
                    var rndQuestType = (DailyQuestType) fIterator;
                    // DailyQuest is the old name of BackPack (DailyTypeConvertor): no quest is made of it.
                    if (rndQuestType != DailyQuestType.DailyQuest && GetDailyQuestMinLevel(rndQuestType) <= this.PlayerProfile.level)
                    {
                        rndQuestTypes.Add(rndQuestType);
                    }

                    fIterator++;
                } while (fIterator < enumLen);
                
                rndQuestTypes.Shuffle();
            }

            // Removal covers every listed quest type, whether completed or timed.
            foreach (var existingQuestType in ExistingQuests)
            {
                rndQuestTypes.Remove(existingQuestType.DailyQuestType);
            }

            if (rndQuestTypes.Count > 0)
            {
                return rndQuestTypes[UnityEngine.Random.Range(0, rndQuestTypes.Count)];
            }

            // Fallback when the pool is empty after removal.
            return DailyQuestType.Exercise;
        }

        /// <summary>
        /// A BackPack quest counts as existing in any state. Other types count only while a quest
        /// of that type is uncompleted and has no Timer, so a completed ClaimDailyReward quest lets
        /// another be offered.
        /// </summary>
        private bool IsQuestTypeExist(DailyQuestType type)
        {
            foreach (var dailyQuest in ExistingQuests)
            {
                if (type == DailyQuestType.BackPack && dailyQuest.DailyQuestType == DailyQuestType.BackPack)
                {
                    return true;
                }

                if (!dailyQuest.Completed && dailyQuest.Timer == null && dailyQuest.DailyQuestType == type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns one of eight storable types, each with equal chance.
        /// </summary>
        private StorableType RndResourceReward()
        {
            var resources = new StorableType[]
            {
                Storable.OfType<Brick>(),
                Storable.OfType<Cement>(),
                Storable.OfType<Ruler>(),
                Storable.OfType<Drill>(),
                Storable.OfType<Saw>(),
                Storable.OfType<ProductionHelmet>(),
                Storable.OfType<Ink>(),
                Storable.OfType<Hammer>(),
            };

            return resources[UnityEngine.Random.Range(0, resources.Length)];
        }
    }
}
