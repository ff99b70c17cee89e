/*
 * Fills the shop's equipment tab, turning each equipment item into an EquipmentShopItemViewModel
 * that also carries exercise stats and how many copies are already placed against the allowed
 * maximum.
 */
using System.Linq;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class EquipmentCategory : ShopCategoryViewModel<Logic.Shop.Items.EquipShopItem>
    {
        public override ShopItemType Type { get { return ShopItemType.Equipment; } }
        public override string WindowTitle { get { return Data.Loc.Get("shopTabEquipment"); } }

        protected override ShopItemViewModel CreateViewModel(ShopWindowViewModel window, Logic.Shop.Items.EquipShopItem data)
        {
            return new EquipmentShopItemViewModel
            {
                Data = data,
                Title = data.Name,
                Cost = data.Cost,
                Stats = Data.DataTables.instance.estateTypes[data.Id].stats,
                Mesh = data.MeshPrefab,
                InStock = window.EquipmentManager.GetEquipmentsCount(data.Id),
                MaxInStock = window.EquipmentManager.maxSameEquipmentCount,
                Lock = data.GetLock(),
                IsNew = window.Shop.GetNew().Any(info => info.category == Data.ShopItemType.Equip && info.id == data.Id)
            };
        }
    }
}
