/*
 * Turns every shop item of type T into a card view model; subclasses supply only the per-item
 * conversion.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.View.UI.Windows
{
    public abstract class ShopCategoryViewModel<T> : ShopCategoryViewModel where T : ShopItem
    {
        public override List<ShopItemViewModel> GetItems(ShopWindowViewModel window, LogicUltimateShop shop)
        {
            return shop.GetItems<T>().Select(item => CreateViewModel(window, item)).ToList();
        }

        /// <summary>
        /// Called once per item; the window is passed so conversions can query its shop.
        /// </summary>
        protected abstract ShopItemViewModel CreateViewModel(ShopWindowViewModel window, T data);
    }
}
