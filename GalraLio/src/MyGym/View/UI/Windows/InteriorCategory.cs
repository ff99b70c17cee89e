/*
 * Fills the shop's interior tab, building an InteriorShopItemViewModel for each interior item with
 * its id and whether the shop reports it as already owned.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class InteriorCategory : ShopCategoryViewModel<InteriorShopItem>
    {
        public override ShopItemType Type { get { return ShopItemType.Interior; } }
        public override string WindowTitle { get { return MyGym.Data.Loc.Get("shopTabInterior"); } }

        protected override ShopItemViewModel CreateViewModel(ShopWindowViewModel window, InteriorShopItem data)
        {
            return new InteriorShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Cost = data.Cost,
                Lock = data.GetLock(),
                IsNew = window.Shop.GetNew().Any(info => (int)info.category == (int)this.Type && info.id == data.Id),
                InteriorId = data.Id,
                IsOwned = window.Shop.IsInteriorOwned(data)
            };
        }
    }
}
