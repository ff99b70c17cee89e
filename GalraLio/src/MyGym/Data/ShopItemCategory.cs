/*
 * Shop categories, where UNKNOWN comes last, so the zero default is EQUIPMENTS.
 */
namespace GalraLio.MyGym.Data
{
	public enum ShopItemCategory
	{
		EQUIPMENTS, 
		DECORS, 
		PAINTS, 
        BANK,
        ADVERTISEMENT,
        SPORT_EQUIPMENTS,
        UNKNOWN
	}
}
