/*
 * Holds the state of one daily bonus item. Generate copies a reward from a day's random box and
 * clears the claimed flag, and Claim sets that flag. Two private helpers pick a weighted cost type
 * and a random resource type.
 */
using Data.DailyBonus;
using Data.PlayerProfile;

namespace Logic.Quests.DailyBonus
{
    public class DailyBonusItemLogicNew
    {
        public DailyBonusItemDataNew data;

        public DailyBonusItemLogicNew()
        {
            data = new DailyBonusItemDataNew();
        }

        /// <summary>
        /// Overwrites any earlier reward and resets claimed, so calling it again re-arms an item
        /// that was already claimed.
        /// </summary>
        public void Generate(DailyBonusDay day)
        {
            var dayC = day.randomBox;
            var reward = dayC.randomReward;
            data.reward = reward.reward;
            data.claimed = false;
        }

        public void Claim()
        {
            data.claimed = true;
        }

        private Data.Cost.CostType RandomCostType()
        {
            // ResourcesOnly is listed three times, so it is chosen 3 times in 5, while BucksOnly
            // and CoinsOnly are each chosen 1 time in 5.
            var types = new[] { 
                Data.Cost.CostType.BucksOnly,
                Data.Cost.CostType.CoinsOnly,
                Data.Cost.CostType.ResourcesOnly, 
                Data.Cost.CostType.ResourcesOnly,
                Data.Cost.CostType.ResourcesOnly };

            var random = UnityEngine.Random.Range(0, types.Length);
            return types[random];
        }

        private ResourceType RandomResourceType()
        {
            var length = System.Enum.GetNames(typeof(ResourceType)).Length;
            // The integer Range excludes its upper bound. With 5 enum names, this casts one of the
            // values 1 to 4.
            var resourceType = (ResourceType)UnityEngine.Random.Range(1, length);
            
            if (resourceType == ResourceType.None)
            {
                UnityEngine.Debug.LogError("ACHTUNG");
            }
            
            return resourceType;
        }
    }
}
