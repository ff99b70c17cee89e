/*
 * Holds a shop item's price as a list of currencies, a list of resources and a required player
 * level. Extension methods classify a price, pick one currency out of it, or convert the whole
 * price into a single FitBucks amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class ItemPrice
	{
		public List<ICurrency> Currencies { get; set; } = new List<ICurrency>();

		public List<Resource> Resources { get; set; } = new List<Resource>();
		
		public ItemPrice() {}

		public ItemPrice(ICurrency amount, int level = 0)
		{
			Currencies = new List<ICurrency>{ amount };
			Level = level;
		}

		public static ItemPrice Default
		{
			get { return new ItemPrice(1.Of<Coins>(), 0); }
		}

		public ItemPrice(ItemPriceConfig config)
		{
			Level = config.Level;
			Currencies = config.Currencies;
			// A missing resource dictionary becomes an empty list so that later Any and Sum calls
			// still work.
			Resources = config.Resources?.Select(pair => new Resource(pair.Key, pair.Value))
				.ToList() ?? new List<Resource>();
		}

		public int Level { get; set; }

		public bool IsFree
		{
			get
			{
				// Empty lists count as free, since All is true on an empty sequence.
				return Currencies.All(currency => currency.Amount == 0) &&
					Resources.All(resource => resource.Amount == 0);
			}
		}


		public override string ToString()
		{
			// Union also drops duplicate strings, so two entries that print the same text appear
			// once. The level entry is always present, so the trailing ", " can always be cut:
			// "A", "B" and "3 lvl" give "A, B, 3 lvl".
			var prices = Currencies.Select(currency => currency.ToString())
				.Union(Resources.Select(res => res.ToString()))
				.Union(new string[]{$"{Level} lvl"});

			return prices.Aggregate(
				"",
				(res, next) => res + next + ", ",
				res => res.Remove(res.Length - 2, 2)); // remove last comma
		}
	}

	public static class ItemPriceExtensions
	{
		public static bool IsCoinsOnly(this ItemPrice price)
		{
			if(price.Resources.Any()) return false;
			if(price.Currencies.Count > 1) return false;
			// Passes only with exactly one currency, of type Coins, and no resources; an empty
			// currency list fails here.
			if(price.Currencies.OfType<Coins>().FirstOrDefault() == null) return false;
			return true;
		}

		public static bool IsBucksOnly(this ItemPrice price)
		{
			if(price.Resources.Any()) return false;
			if(price.Currencies.Count > 1) return false;
			if(price.Currencies.OfType<FitBucks>().FirstOrDefault() == null) return false;
			return true;
		}

		public static bool IsResourcesOnly(this ItemPrice price)
		{
			if(price.Currencies.Any()) return false;
			return price.Resources.Any();
		}

		public static Coins Coins(this ItemPrice price)
		{
			return price.Currencies.OfType<Coins>().FirstOrDefault();
		}

		public static FitBucks FitBucks(this ItemPrice price)
		{
			return price.Currencies.OfType<FitBucks>().FirstOrDefault();
		}

		public static FitBucks ToFitBucks(this ItemPrice price)
		{
			int cost = price.Currencies.Sum(currency => currency.ToFitBucks().Amount);
			// Each resource adds its FitBucks unit price times its amount: 4 units priced at 5 add
			// 20.
			cost += price.Resources.Sum(resource => CurrencyExchange.PriceInFitbucks(resource.Type) * resource.Amount);
			return new FitBucks(cost);
		}
	}
}
