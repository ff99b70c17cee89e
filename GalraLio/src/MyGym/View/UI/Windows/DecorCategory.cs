/*
 * Fills the shop's decor tab, turning each decor item from the shop into a DecorShopItemViewModel
 * with its name, cost, lock, preview mesh and style.
 */
using System.Linq;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class DecorCategory : ShopCategoryViewModel<Logic.Shop.Items.DecorShopItem>
    {
        public override ShopItemType Type { get { return ShopItemType.Decor; } }
        public override string WindowTitle { get { return Data.Loc.Get("shopTabDecor"); } }

        protected override ShopItemViewModel CreateViewModel(ShopWindowViewModel window, Logic.Shop.Items.DecorShopItem data)
        {
            return new DecorShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Cost = data.Cost,
                Lock = data.GetLock(),
                Mesh = data.MeshPrefab,
                IsNew = window.Shop.GetNew().Any(info => (int)info.category == (int)Type && info.id == data.Id),
                Likes = data.Style
            };
        }
    }
}
