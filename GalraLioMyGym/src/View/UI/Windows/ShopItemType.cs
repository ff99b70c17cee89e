/*
 * Shop item categories, with None as the first member.
 */
namespace GalraLio.MyGym.View.UI.Windows {
	public enum ShopItemType {
		None,
		Equipment,
		Interior,
		Decor,
		SportEquipment,
		SportResources,
		Bank,
		Floor,
		Walls
	}
}
