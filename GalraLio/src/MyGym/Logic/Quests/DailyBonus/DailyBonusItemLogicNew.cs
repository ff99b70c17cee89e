/*
 * Holds one daily-bonus slot: Generate copies the reward found through the day's randomBox and
 * randomReward and clears the claimed flag, and Claim sets that flag. Two private helpers pick a
 * random cost type and a random resource type.
 */
using System;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.PlayerProfile;
using UnityEngine;
using static GalraLio.MyGym.Data.Cost;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Quests.DailyBonus
{
    public class DailyBonusItemLogicNew
    {
        public DailyBonusItemDataNew data;

        public DailyBonusItemLogicNew()
        {
            data = new DailyBonusItemDataNew();
        }

        public void Generate(DailyBonusDay day)
        {
            var box = day.randomBox;
            var reward = box.randomReward;
            data.reward = reward.reward;
            data.claimed = false;
        }

        public void Claim()
        {
            data.claimed = true;
        }

        private CostType RandomCostType()
        {
            CostType[] types = {
                CostType.BucksOnly,
                CostType.CoinsOnly,
                CostType.ResourcesOnly,
                CostType.ResourcesOnly,
                CostType.ResourcesOnly
            };

            // The integer Random.Range excludes its upper bound, so idx is 0 to 4. ResourcesOnly
            // fills three of the five slots, so it comes up with odds of 3 in 5.
            var idx = Random.Range(0, types.Length);
            return types[idx];
        }

        private ResourceType RandomResourceType()
        {
            // The enum's name count sets the exclusive upper bound, so the cast yields the enum
            // value numbered 1 through count - 1.
            var count = Enum.GetNames(typeof(ResourceType)).Length;
            // start with 1 to skip unknown resource type
            var type = (ResourceType)UnityEngine.Random.Range(1, count);
            if (type == ResourceType.Unknown)
            {
                Debug.LogError("ACHTUNG");
            }
            return type;
        }
    }
}
