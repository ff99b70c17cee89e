/*
 * Carries a single integer bucks field.
 */
namespace GalraLio.MyGym.Data.PlayerProfile
{
	public struct ResourceShopInfo
	{
		public int bucks;
	}


}
