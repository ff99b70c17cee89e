/*
 * Interior shop row: id, name, price, price type text and level.
 */
namespace GalraLio.MyGym.Data
{
	public class InteriorShopTableData
	{
		public int id;
		public string name;
		public int price;
		public string price_type;
		public int level;
	}
}
