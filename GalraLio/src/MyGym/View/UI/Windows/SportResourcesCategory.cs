/*
 * Supplies the sport resources tab of the shop: its item category, its localized title, and a
 * factory that builds an icon-based view model for each resource item.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.View.UI.Windows 
{
    public class SportResourcesCategory : ShopCategoryViewModel<SportResourceShopItem>
    {
		public override ShopItemType Type 
		{
			get 
			{
				return ShopItemType.SportResources;
			}
		}

        public override string WindowTitle
        {
            get
            {
                return Loc.Get("shopTabSportResources");
            }
        }

		protected override ShopItemViewModel CreateViewModel(ShopWindowViewModel window, SportResourceShopItem data)
		{
			// Unlike equipment entries, these get an icon instead of a mesh, and ForceShowSkip is
			// set to true for every entry.
			return new SportResourcesShopItemViewModel
			{
				Data = data,

				Title = data.Name,
				Cost = data.Cost,
				Lock = data.GetLock(),

				IsNew = window.Shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
				InStorage = data.Count,
				Icon = data.Icon,
				ForceShowSkip = true
			};
		}
	}
}
