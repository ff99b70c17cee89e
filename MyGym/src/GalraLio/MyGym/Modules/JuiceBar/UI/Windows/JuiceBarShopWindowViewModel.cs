using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Modules.JuiceBar.Shopping;
using GalraLio.MyGym.View.UI.Windows;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.JuiceBar.UI.Windows
{
     /// <summary>
    /// View model that is used to provide data for View of <see cref="JuiceBarShopWindow"/>
    /// </summary>
    [Binding]
    public class JuiceBarShopWindowViewModel : AbstractShopWindowViewModel
    {
        protected override string Title => "shopJuiceBar";

        protected override RoomType RoomToCustomize => RoomType.JuiceCafe;

        /// <summary>
        /// Used to fill <see cref="AbstractShopWindowViewModel.CategoryViewModels"/>
        /// </summary>
        protected override IEnumerable<ShopCategoryViewModel> CategoryModels
        {
            // This shop has no categories, so the category list stays empty and only customisation
            // is offered.
            get { yield break; }
        }

        protected override void OnShowCategories()
        {
            // Customisation is always turned on when categories are shown, so the floors stay
            // reachable even with no categories.
            IsCustomizeAvailable = true;
        }

        /// <summary>
        /// Resolved on each read, so it depends on JuiceBarShop having been registered at game
        /// install time.
        /// </summary>
        protected override Shop Shop => ShoppingProvider.Get<JuiceBarShop>();
    }
}
