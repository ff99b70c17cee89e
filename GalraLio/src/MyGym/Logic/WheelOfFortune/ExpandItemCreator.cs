/*
 * Resource wheel creator for expand items. Each read of ResourceType picks one of four expand
 * resources at random.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class ExpandItemCreator : ResourceWheelItemCreator
    {
        protected override ResourceType ResourceType => RandomFrom(new List<ResourceType>
        {
            ResourceType.Expand_01, ResourceType.Expand_02, ResourceType.Expand_03, ResourceType.Expand_04
        });

        protected override WheelItemType ItemType => WheelItemType.Expand;
    }
}
