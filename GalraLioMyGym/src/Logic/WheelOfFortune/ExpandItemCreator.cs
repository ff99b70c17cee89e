/*
 * Expand slots reward Brick, Cement, Ruler or Drill. RandomFrom picks among them again each time
 * ResourceType is read, which happens once per Create.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class ExpandItemCreator : ResourceWheelItemCreator
    {
        protected override StorableType ResourceType => RandomFrom(new List<StorableType>()
        {
            Storable.OfType<Brick>(),
            Storable.OfType<Cement>(),
            Storable.OfType<Ruler>(),
            Storable.OfType<Drill>(),
        });

        protected override WheelItemType ItemType => WheelItemType.Expand;
    }
}
