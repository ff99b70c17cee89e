/*
 * Holds daily quest configuration read from JSON and reduces it to one grade. DailyQuestConfig
 * keeps a per-grade array for each value, and GetQuestGradeConfig copies entry g of every array
 * into a flat DailyQuestGradeConfig. JMath pairs an operation tag, written as an enum string, with
 * integer data. DailyQuestSettings bundles limits, cooldowns and config arrays, and looks up a
 * config by quest type. The file also holds plain JSON save records for daily bonus items and
 * days.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.DailyBonus
{
    [Serializable]
    public class DailyQuestConfig
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public DailyQuestType Type;

        public int Level;
        public int Reset;
        public int LeadTime;
        
        public JMath[] Related;
        public JMath[] Exercise;
        public JMath[] Equipment;
        
        public JMath[] RewardExp;
        public JMath[] RewardCoins;

        /// <summary>
        /// The outer index is the grade, and the inner array lists that grade's resource rewards.
        /// </summary>
        public StorableReward[][] RewardResource { get; set; }
        
        public JMath[] Goal;
        public JMath[] [] RelatedGoal;
        
        /// <summary>
        /// Takes the longer of Goal and RelatedGoal, counting a null array as 1; Goal of length 3
        /// with RelatedGoal null gives 3.
        /// </summary>
        public int maxGrade => Math.Max(Goal?.Length ?? 1, RelatedGoal?.Length ?? 1);
        
        public DailyQuestGradeConfig GetQuestGradeConfig(int grade = 0)
        {
            // Clamps only the upper end, so grade 5 with maxGrade 3 reads index 2. The ?[] skips
            // null arrays only, so every non-null array must hold at least g+1 entries or indexing
            // throws.
            var g = Math.Min(grade, maxGrade - 1);
            return new DailyQuestGradeConfig
            {
                Type = Type, 
                Level = Level, 
                Reset = Reset, 
                LeadTime = LeadTime, 
                Related = Related?[g], 
                Exercise = Exercise?[g],
                Equipment = Equipment?[g],
                RewardExp = RewardExp?[g],
                RewardCoins = RewardCoins?[g],
                Goal = Goal?[g],
                RelatedGoal = RelatedGoal?[g],
                RewardResource = RewardResource?[g]
            };
        }
    }

    public class DailyQuestGradeConfig
    {
        public DailyQuestType Type;

        public int Level;
        public int Reset;
        public int LeadTime;
        
        public JMath Related;
        public JMath Exercise;
        public JMath Equipment;
        
        public JMath RewardExp;
        public JMath RewardCoins;

        public StorableReward[] RewardResource;
        
        public JMath Goal;
        public JMath[] RelatedGoal;
    }
    
    [Serializable]
    public class StorableReward
    {
        public int Amount;
        public StorableType[] Types;
    } 
    
    [Serializable]
    public class JMath
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public JOp A { get; set; }

        public int[] Data;

        /// <summary>
        /// Tags plain values with JOp.Data.
        /// </summary>
        public static JMath To(params int[] values)
        {
            return new JMath(JOp.Data, values);
        }

        public static JMath To(JOp type, params int[] values)
        {
            return new JMath(type, values);
        }
        
        public JMath()
        {
            
        }

        /// <summary>
        /// Leaves A at the enum's default value.
        /// </summary>
        public JMath(int value)
        {
            Data = new int[]{value};
        }
        
        public JMath(JOp type)
        {
            A = type;
        }
        
        public JMath(JOp type, params int[] values)
        {
            A = type;
            Data = values;
        }
    }
    
    [JsonObject]
    public class DailyBonusItemData
    {
        public Cost reward = new Cost();
        public Cost unlockPrice = new Cost();
        public bool closed = true;
        public bool paid = false;
        public bool isTop = false;
    }

    [JsonObject]
    public class DailyBonusDataNew
    {
        public int dayNumber = 0;
        public bool acceptedByUser = false;
    }

    public class DailyBonusDayData
    {
        public int day;
        public int level;
        public int box1;
    }

    [Serializable]
    public class DailyQuestSettings
    {
        public int TimeLimit;
        public int QuestCooldown;
        public int DiscardQuestCooldown;

        public int[] QuestAmountUnlocks;
        public JMath[] Multiplier;
        public DailyQuestConfig[] QuestConfigs;
        public DailyQuestConfig[] StartedQuestConfigs;

        public DailyQuestConfig GetConfig(DailyQuestType type)
        {
            // Returns null when no config matches, and the first match when several share a type.
            return QuestConfigs.FirstOrDefault(config => config.Type.Equals(type));
        }
    }
}
