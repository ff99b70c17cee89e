/*
 * Resource wheel creator that always rewards Equip_01, tagged as a repair item.
 */
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class RepairItemCreator : ResourceWheelItemCreator
    {
        protected override ResourceType ResourceType =>  ResourceType.Equip_01;
        
        protected override WheelItemType ItemType => WheelItemType.Repair;
    }
}
