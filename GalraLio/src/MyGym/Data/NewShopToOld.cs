/*
 * Maps a ShopItemType to its matching ShopItemCategory in a fixed switch; Interior becomes PAINTS.
 */
namespace GalraLio.MyGym.Data
{
    public static class NewShopToOld
    {
        public static ShopItemCategory Category(ShopItemType category)
        {
            switch (category)
            {
                case ShopItemType.Equip:
                    return ShopItemCategory.EQUIPMENTS;
                case ShopItemType.Decor:
                    return ShopItemCategory.DECORS;
                case ShopItemType.Interior:
                    return ShopItemCategory.PAINTS;
                case ShopItemType.SportEquip:
                    return ShopItemCategory.SPORT_EQUIPMENTS;
                case ShopItemType.Bank:
                    return ShopItemCategory.BANK;
            }

            // Any ShopItemType without a case above ends here, so an unmapped value gives UNKNOWN
            // rather than an exception.
            return ShopItemCategory.UNKNOWN;
        }
    }
}
