/*
 * Builds Storage wheel items whose resource is drawn at random from a fixed set of four storable
 * types: Saw, ProductionHelmet, Ink and Hammer.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class StorageItemCreator : ResourceWheelItemCreator
    {
        protected override StorableType ResourceType
        {
            get
            {
                // The list is created again on every get, so each read of ResourceType makes a
                // new, independent random pick.
                var availableResources = new List<StorableType>
                {
                    Storable.OfType<Saw>(),
                    Storable.OfType<ProductionHelmet>(),
                    Storable.OfType<Ink>(),
                    Storable.OfType<Hammer>()
                };
                
                return RandomFrom(availableResources);
            }
        }

        protected override WheelItemType ItemType => WheelItemType.Storage;
    }
}
