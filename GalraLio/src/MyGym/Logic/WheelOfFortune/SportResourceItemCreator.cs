/*
 * Resource wheel creator that rewards a random sport resource from the default shop.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.WheelOfFortune
{
    public class SportResourceItemCreator : ResourceWheelItemCreator
    {
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }
        
        public override bool CanCreate => this.AvailableSportResources.Any();
        protected override WheelItemType ItemType => WheelItemType.SportResource;

        protected override ResourceType ResourceType => RandomFrom(this.AvailableSportResources);

        /// <summary>
        /// Rebuilt on every access from shop items not locked by a gym expand, with each item Id
        /// cast to ResourceType. CanCreate and ResourceType each query the shop separately.
        /// </summary>
        private List<ResourceType> AvailableSportResources => this.ShoppingProvider.DefaultShop
            .GetItems<SportResourceShopItem>().Where(item => !item.GetLock().IsLockedByGymExpand)
            .Select(item => (ResourceType) item.Id)
            .ToList();
    }
}
