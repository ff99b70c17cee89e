/*
 * Fills in ResourceWheelItemCreator's two abstract members, fixing the resource to Wrench and the
 * slot kind to Repair.
 */
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class RepairItemCreator : ResourceWheelItemCreator
    {
        protected override StorableType ResourceType => Storable.OfType<Wrench>();
        protected override WheelItemType ItemType => WheelItemType.Repair;
    }
}
