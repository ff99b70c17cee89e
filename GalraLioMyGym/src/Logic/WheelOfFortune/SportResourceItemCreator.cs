/*
 * Builds sport-resource wheel items from the default shop's sport-resource entries that are not
 * locked by a gym expansion, picking one of them at random as the resource.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class SportResourceItemCreator : ResourceWheelItemCreator
    {
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }

        public override bool CanCreate => AvailableSportResources.Any();
        protected override WheelItemType ItemType => WheelItemType.SportResource;
        protected override StorableType ResourceType => RandomFrom(AvailableSportResources);

        /// <summary>
        /// Rebuilt from the shop on every read, so CanCreate and ResourceType each query it
        /// separately. When it is empty, CanCreate is false and the factory returns its default
        /// item rather than calling Create, which would otherwise pick from an empty list.
        /// </summary>
        private List<StorableType> AvailableSportResources => ShoppingProvider.DefaultShop
            .GetItems<SportResourceShopItem>()
            .Where(item => !item.GetLock().IsLockedByGymExpand)
            .Select(item => item.StorableType)
            .ToList();
    }
}
