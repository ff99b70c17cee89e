/*
 * Builds the data for daily quests and wraps each one in a DailyQuest with reward modifiers from
 * RewardModifiersFactory. Create yields a fixed pair of starter quests when the player holds none.
 * Otherwise it yields count quests whose type comes from RndQuestType and whose difficulty grows
 * with the number of quests already held. ReCreateQuest replaces one quest and keeps its
 * complexity. GenerateQuestData scales each goal by a level-based multiplier and, for every type
 * but the backpack type, takes coin and exp rewards from the player-level table; the shuffled pool
 * of candidate types in rndQuestTypes carries over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.Common.StrangeIoC;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Internal.Annotations;
using GalraLio.MyGym.Logic.Quests.Visitor;
using UnityEngine;
using Random = UnityEngine.Random;


namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public class DailyQuestGenerator : IDailyQuestGenerator
    {
        /// <summary>
        /// Player level at which each slot opens, one entry per slot index; two slots open at
        /// startLevel + 1.
        /// </summary>
        private readonly List<int> questUnlocks;
        /// <summary>
        /// Shuffled pool of candidate types for RndQuestType; it is rebuilt only once it is empty,
        /// so removals carry over between calls.
        /// </summary>
        private List<DailyQuestType> rndQuestTypes = new List<DailyQuestType>();

        public DailyQuestGenerator()
        {
            // Uses the static DataTables.instance because injected properties cannot be set before
            // the constructor finishes.
            int startingQuestLevel = DataTables.instance.balanceData.Quests.DailyQuests.startLevel; 
            questUnlocks = new List<int> 
            {
                startingQuestLevel, 
                startingQuestLevel + 1, 
                startingQuestLevel + 1,
                startingQuestLevel + 2,
                startingQuestLevel + 3,
                startingQuestLevel + 4
            };
        }
        /// <summary>
        /// One more than the unlock list, so 7 with six entries; Create uses it as the divisor for
        /// complexity.
        /// </summary>
        public int MaxDailyQuests => questUnlocks.Count+1;

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        [Inject]
        public RewardModifiersFactory<Logic.Quests.DailyQuest.DailyQuest> RewardModifiersFactory { get; set; }
        
        private List<Logic.Quests.DailyQuest.DailyQuest> ExistingQuests => LogicQuests.DailyQuests.Quests;

        public Logic.Quests.DailyQuest.DailyQuest ReCreateQuest(Logic.Quests.DailyQuest.DailyQuest quest)
        {
            DailyQuestData questData;
            // The backpack type is kept so a recreated backpack quest stays one; any other type is
            // re-rolled, so the replacement may change type but keeps the same complexity.
            if (quest.DailyQuestType == DailyQuestType.DailyQuest) {
                questData = GenerateQuestData(DailyQuestType.DailyQuest, quest.Complexity);
            } else {
                 questData = GenerateQuestData(RndQuestType(), quest.Complexity);   
            }

            IQuestRewardModifier<Logic.Quests.DailyQuest.DailyQuest>[] modifiers
                = RewardModifiersFactory.CreateListFor(questData);
            return Logic.Quests.DailyQuest.DailyQuest.Create(questData, modifiers);
        }

        [NotNull]
        public IEnumerable<Logic.Quests.DailyQuest.DailyQuest> Create(int count)
        {
            // With no quests held, count is ignored and exactly two starter quests are yielded: a
            // BuyEquip for estateTypes[7] with fixed rewards, then a backpack quest.
            if (ExistingQuests.Count == 0)
            {
                var firstQuestData = new DailyQuestData
                {
                    dailyQuestType = DailyQuestType.BuyEquip,
                    type = Data.Quests.QuestType.Daily,
                    complexity = 0.1f,
                    equipment = DataTables.estateTypes[7],
                    iterationsGoal = 1,
                    rewardExp = 12,
                    rewardCoins = 60,
                };
                yield return Logic.Quests.DailyQuest.DailyQuest.Create(firstQuestData, RewardModifiersFactory.CreateListFor(firstQuestData));

                // Unity's integer Random.Range excludes the upper bound and returns min when both
                // bounds are equal, so coins and exp both come out as 1 here.
                var firstBackPackData = new DailyQuestData
                {
                    dailyQuestType = DailyQuestType.DailyQuest,
                    type = Data.Quests.QuestType.Daily,
                    complexity = 0.1f,
                    iterationsGoal = 1,
                    rewardCoins =  UnityEngine.Random.Range(1, 2),
                    rewardExp = UnityEngine.Random.Range(1, 1),
                    rewardResource =  RndResourceReward(),
                };
                yield return Logic.Quests.DailyQuest.DailyQuest.Create(firstBackPackData, RewardModifiersFactory.CreateListFor(firstBackPackData));
            }
            else
            {
                for (var i = 0; i < count; i++)
                {
                    // Complexity rises with the quests held: with 2 existing quests and
                    // MaxDailyQuests 7 it is 1/7 * 3 ≈ 0.43. ExistingQuests is read again on each
                    // iteration because quests are yielded lazily.
                    float complexity = 1f / MaxDailyQuests * (ExistingQuests.Count + 1);
                    DailyQuestData questData = GenerateQuestData(RndQuestType(), complexity);

                    IQuestRewardModifier<Logic.Quests.DailyQuest.DailyQuest>[] modifiers
                        = RewardModifiersFactory.CreateListFor(questData);
                    var quest = Logic.Quests.DailyQuest.DailyQuest.Create(questData, modifiers);
                    yield return quest;
                }
            }
        }

        /// <summary>
        /// Goal multiplier by player level: below 10 gives 2, 10 to 15 gives 3, 16 to 20 gives 4,
        /// 21 to 25 gives 5, and 26 and above gives 6.
        /// </summary>
        private int GetMultiplier()
        {
            int playerLevel = PlayerProfile.level;
            if (playerLevel<10) return 2;
            if (playerLevel<16) return 3;
            if (playerLevel<21) return 4;
            if (playerLevel<26) return 5;
            return 6;
        }

        /// <param name="complexity">from 0 to 1, where 0 - easiest quest goal, 1 - hardest quest goal</param>
        [NotNull]
        private DailyQuestData GenerateQuestData(DailyQuestType type, float complexity)
        {
            // Goals are a Lerp between two multiples of the multiplier, truncated by the int cast;
            // for example, Stats with multiplier 2 and complexity 0.43 gives Lerp(6, 10, 0.43) =
            // 7.72, which becomes 7.
            var multiplier = GetMultiplier();
            var result = new DailyQuestData
            {
                dailyQuestType = type,
                type = Data.Quests.QuestType.Daily,
                complexity = complexity,
            };

            switch (type)
            {
                case DailyQuestType.Stats:
                    result.iterationsGoal = (int)Mathf.Lerp(multiplier * 3, multiplier * 5, complexity);
                    result.relatedId = (int) LogicQuests.exerciseEquipSelector.GetRandomExerciseType(PlayerProfile.level);
                    break;
                case DailyQuestType.Exercise:
                    result.iterationsGoal = (int)Mathf.Lerp(multiplier * 2, multiplier * 3, complexity);
                    result.exercise = LogicQuests.exerciseEquipSelector.GetRandomExercise(PlayerProfile.level);
                    result.relatedId = result.exercise.id;
                    break;
                case DailyQuestType.ExerciseTier:
                {
                    // Integer Random.Range excludes its upper bound, so relatedId here is 1 or 2.
                    result.relatedId = Random.Range(1, 3);
                    switch (result.relatedId)
                    {
                        case 1:
                            result.iterationsGoal = (int) Mathf.Lerp(multiplier*2, multiplier*3, complexity);
                            break;
                        case 2:
                            result.iterationsGoal = (int) Mathf.Lerp(multiplier, multiplier * 3, complexity);
                            break;
                        case 3:
                            result.iterationsGoal = (int) Mathf.Lerp(multiplier, multiplier * 2, complexity);
                            break;
                        default:
                            Debug.LogError("IMPOSIBRU : GenerateQuestData(DailyQuestType ");
                            result.iterationsGoal = (int) Mathf.Lerp(multiplier, multiplier *2, complexity);
                            break;
                    }
                }
                    break;
                case DailyQuestType.ExerciseTotal:
                    result.iterationsGoal = (int)Mathf.Lerp(multiplier * 3, multiplier * 5, complexity);
                    break;
                case DailyQuestType.Equipment:
                    result.equipment = LogicQuests.exerciseEquipSelector.GetRandomEquipment(PlayerProfile.level);
                    result.relatedId = result.equipment.id;
                    result.iterationsGoal = (int)Mathf.Lerp(multiplier, multiplier * 3, complexity);
                    break;
                case DailyQuestType.VisitorQuest:
                    result.iterationsGoal = (int)Mathf.Lerp(multiplier * 2, multiplier * 3, complexity);
                    break;
                case DailyQuestType.DailyQuest:
                    // The backpack goal is 3 claimed quests on the start level and 5 otherwise. As
                    // in Create, coins and exp both come out as 1, and a random eligible resource
                    // is added. These rewards are not overwritten below.
                    int startLevel = DataTables.instance.balanceData.Quests.DailyQuests.startLevel; 
                    result.iterationsGoal =  PlayerProfile.level == startLevel ?  3 : 5;
                    result.rewardCoins =  UnityEngine.Random.Range(1, 2);
                    result.rewardExp = UnityEngine.Random.Range(1, 1);
                    result.rewardResource =  RndResourceReward();   
                    break;
                
                case DailyQuestType.ClaimDailyReward:
                    result.iterationsGoal = 1;
                    break;
                case DailyQuestType.VideoAd:
                    result.iterationsGoal = 1;
                    break;
                    
                default:
                    // An unhandled type such as BuyEquip is only logged; its goal is left unset.
                    Debug.LogError("GENERATING UNKNOWN DAILY QUEST TYPE, sorry for caps");
                    break;
            }
            
            if (type != DailyQuestType.DailyQuest) {
                var tables = DataTables.instance.playerLevels;
                // Level 1 maps to row 0, and levels beyond the table use its last row.
                var levelIndex = Mathf.Min(PlayerProfile.level, tables.Length);
                var table = tables[levelIndex - 1];
                result.rewardCoins = table.dailyquest_coins;
                result.rewardExp = table.dailyquest_exp;
            }
            
            return result;
        }

        public int GetQuestsCount(int level)
        {
            // Counts the slots unlocked at level and adds one extra once any slot is open: level S
            // gives 1 + 1 = 2, level S+1 gives 3 + 1 = 4, and below S gives 0.
            int questsCount = questUnlocks.Count(slotUnlockLevel => slotUnlockLevel <= level);
            return questsCount > 0 ? questsCount + 1 : questsCount;
        }
        
        /// <summary>
        /// Unlock level of a slot index, or -1 for an index of 6 or more.
        /// </summary>
        public int SlotUnlockLevel(int slot) => slot > questUnlocks.Count - 1 ? -1 : questUnlocks[slot];


        /// <summary>
        /// Lowest player level at which a type may be offered. Stats, ClaimDailyReward and VideoAd
        /// read their thresholds from balance data, ExerciseTier needs 8, and the rest need 1.
        /// </summary>
        private int GetDailyQuestMinLevel(DailyQuestType quest_)
        {
            switch (quest_)
            {
                case DailyQuestType.Stats:
                    return DataTables.instance.balanceData.Quests.VisitorQuests.statsObjectiveFromLevel;
                case DailyQuestType.Exercise:
                    return 1;

                case DailyQuestType.ExerciseTier:
                    return 8;

                case DailyQuestType.ExerciseTotal:
                    return 1;
                
                case DailyQuestType.Equipment:
                    return 1;
                
                case DailyQuestType.VisitorQuest:
                    return 1;
                
                case DailyQuestType.DailyQuest:
                    return 1;                
                
                case DailyQuestType.ClaimDailyReward:
                    return DataTables.instance.balanceData.Quests.DailyQuests.startLevel;
                
                case DailyQuestType.VideoAd:
                    return DataTables.instance.balanceData.Advertisement.startLevel;
                
                default: return 1;
            }
            
        }

        private DailyQuestType RndQuestType()
        {
            // Fixed priority before any random choice: first a backpack quest if none is held,
            // then a bonus claim if none is active and a bonus is available, then a video ad if
            // none is active and the ad start level is reached.
            if (!IsQuestTypeExist(DailyQuestType.DailyQuest))
                return DailyQuestType.DailyQuest;
            if (!IsQuestTypeExist(DailyQuestType.ClaimDailyReward) && LogicQuests.dailyBonusNew.IsAvailable())
                return DailyQuestType.ClaimDailyReward;
            
            if (!IsQuestTypeExist(DailyQuestType.VideoAd) && GetDailyQuestMinLevel(DailyQuestType.VideoAd) <= PlayerProfile.level)
                return DailyQuestType.VideoAd;


            if (rndQuestTypes.Count == 0)
            {
                // Casts each integer from 0 to the name count minus 3 to the enum, so the pool
                // takes sequential values from 0 and leaves out the last two. Only types whose
                // minimum level is reached are added.
                for (var i = 0; i < Enum.GetNames(typeof (DailyQuestType)).Length - 2; i++)
                {
                    if (GetDailyQuestMinLevel((DailyQuestType) i)  <= PlayerProfile.level)
                    {
                        rndQuestTypes.Add((DailyQuestType) i);
                    }
                }

                // Sorting by fresh GUIDs shuffles the pool.
                rndQuestTypes = rndQuestTypes.OrderBy(a => Guid.NewGuid()).ToList();
            }
            
            // Removals are made on the cached pool, so a type taken out stays out until the pool
            // empties and is rebuilt.
            foreach (var quest in ExistingQuests)
            {
                rndQuestTypes.Remove(quest.DailyQuestType);
            }

            if (rndQuestTypes.Count > 0)
            {
                return rndQuestTypes[Random.Range(0, rndQuestTypes.Count)];
            }
            // When every candidate has been removed, falls back to Exercise, even if an Exercise
            // quest is already held.
            return DailyQuestType.Exercise;
        }

        private bool IsQuestTypeExist(DailyQuestType type)
        {
            foreach (var quest in ExistingQuests)
            {
                // A backpack quest counts as held in any state; other types count only while not
                // completed and with no Timer set.
                if (type == DailyQuestType.DailyQuest &&
                    quest.DailyQuestType == DailyQuestType.DailyQuest)
                {
                    return true;    
                }
                
                if (!quest.Completed && quest.Timer == null && quest.DailyQuestType == type)
                {
                    return true;
                }
            }

            return false;
        }

        private ResourceType RndResourceReward()
        {
            var resources = DataTables.instance.balanceData.Storage.Resources;
            var variants = resources
                .Where(x => !x.Value.disabled && x.Value.availableAsDailyQuestReward)
                .Select(x => x.Key).ToArray();

            // Needs at least one enabled resource marked as a daily-quest reward; with none, index
            // 0 of the empty array throws.
            return variants[Random.Range(0, variants.Length)];
        }
    }
}
