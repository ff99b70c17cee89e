/*
 * Supplies the sport equipment tab of the shop: its item category, its localized title, and a
 * factory that turns each equipment item into a bindable view model.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.View.UI.Windows 
{
    public class SportEquipmentCategory : ShopCategoryViewModel<SportEquipShopItem>
    {
		public override ShopItemType Type 
		{
			get 
			{
				return ShopItemType.SportEquipment;
			}
		}

        public override string WindowTitle
        {
            get
            {
                return Loc.Get("shopTabProEquip");
            }
        }

		protected override ShopItemViewModel CreateViewModel(ShopWindowViewModel window, SportEquipShopItem data)
		{
			// An item counts as new when the shop's new-item list has an entry with this tab's
			// category and the item's id. CantPlaceMore is the negation of the item's own
			// CanPlaceMore check.
			return new SportEquipmentShopItemViewModel
			{
				Data = data,
				Title = data.Name,
				Cost = data.Cost,
				Lock = data.GetLock(),
				Mesh = data.MeshPrefab,
				IsNew = window.Shop.GetNew().Any(info => info.category == Type && info.id == data.Id),
				InStorage = data.Count,
                CantPlaceMore = !data.CanPlaceMore()
			};
		}
	}
}
