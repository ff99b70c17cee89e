/*
 * Holds one bank offer read from JSON: its name, coin and bucks amounts, in-app product id, badge,
 * percent, id and price config. Values turns the two amounts into currency objects and leaves out
 * any amount that is zero or negative.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.Utils;

namespace GalraLio.MyGym.Data
{
	public class BankItemConfig: IHasPriceConfig
	{
		[JsonProperty("name")]
		public string Name;
		
		[JsonProperty("coins")]
		public int Coins;
		
		[JsonProperty("bucks")]
		public int Bucks;

		[JsonProperty("iapId")] 
		public string IapProductId;
		
		[JsonProperty("badge")] 
		public string Badge;

		[JsonProperty("percent")] 
		public int Percent;
		
		[JsonProperty("id")]
		public int Id { get; private set; }
		
		[JsonProperty("price")] 
		public ItemPriceConfig PriceConfig { get; private set; }

		public List<ICurrency> Values
		{
			get
			{
				// The list is built anew on each read, so Coins 500 with Bucks 0 yields a single
				// 500-coin entry.
				var list = new List<ICurrency>();
                if (Coins > 0) list.Add(Coins.Of<Coins>());
                if (Bucks > 0) list.Add(Bucks.Of<FitBucks>());
                return list;
			}
		}
	}
}
