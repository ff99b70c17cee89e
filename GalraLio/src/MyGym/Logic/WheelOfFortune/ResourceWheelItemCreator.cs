/*
 * Base for wheel creators that grant a ResourcesReward. Subclasses supply only the resource type
 * and the item kind; Create adds the level-scaled, randomized amount and the config weight.
 */
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public abstract class ResourceWheelItemCreator : WheelItemCreator
    {
        /// <summary>
        /// May be random in subclasses, so it is read once per Create.
        /// </summary>
        protected abstract ResourceType ResourceType { get; }
        
        protected abstract WheelItemType ItemType { get; }

        public override WheelItem Create(WheelItemConfig config)
        {
            return new WheelItem
            {
                Type = ItemType,
                Reward = new ResourcesReward(ResourceType, CalculateAmount(config)),
                Weight = config.Weight
            };
        }
    }
}
