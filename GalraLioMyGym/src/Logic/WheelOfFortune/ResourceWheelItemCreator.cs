/*
 * Shared Create for resource slots. Subclasses supply the resource and the slot type, and the
 * reward pairs that resource with the amount from CalculateAmount under the configured weight.
 */
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public abstract class ResourceWheelItemCreator : WheelItemCreator
    {
        protected abstract StorableType ResourceType { get; }
        protected abstract WheelItemType ItemType { get; }

        public override WheelItem Create(WheelItemConfig config)
        {
            // ResourceType is read once here, so for random subclasses each created item keeps the
            // resource picked at creation.
            return new WheelItem
            {
                Type = ItemType,
                Reward = new ResourcesReward(ResourceType, CalculateAmount(config), null, true),
                Weight = config.Weight
            };
        }
    }
}
