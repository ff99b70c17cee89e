/*
 * Resource wheel creator for storage items. Each read of ResourceType picks one of four storage
 * resources at random.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class StorageItemCreator : ResourceWheelItemCreator
    {
        protected override ResourceType ResourceType => RandomFrom(new List<ResourceType>
        {
            ResourceType.Storage_01, ResourceType.Storage_02, ResourceType.Storage_03, ResourceType.Storage_04
        });

        protected override WheelItemType ItemType => WheelItemType.Storage;
    }
}
