/*
 * Shop row for equipment or decor: id, name, price, its price type text and a mesh prefab name.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data
{
	public class EquipDecorShopTableData
	{
		public int id;
		public string name;
		public int price;
		public string price_type;
		public string mesh_prefab;
	}
}
