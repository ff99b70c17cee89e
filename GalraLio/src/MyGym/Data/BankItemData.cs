/*
 * Bank offer row of coins, bucks, store product id, shop flag, badge and percent;
 * DataRow.InitObject sets only int, string and bool fields, so it never sets productInfo.
 */
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Data
{
	public class BankItemData
	{
		public  int	   coins;
		public  int	   bucks;
		[CSVName("iap_id")]	public string iapProductId;
		[CSVName("show_in_shop")] public bool   showInShop;
		public  string badgeType;
		public  int	   percent;

		public ProductInfo productInfo { get; set; }
	}
}
