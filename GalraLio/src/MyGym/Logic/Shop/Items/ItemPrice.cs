/*
 * Describes an item's price as a required player level plus lists of currencies and resources.
 * Extension methods check for single-kind prices and convert the whole price into FitBucks.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public class ItemPrice
    {
        public List<ICurrency> Currencies { get; set; } = new List<ICurrency>();
        public List<Resource> Resources { get; set; } = new List<Resource>();
        
        public ItemPrice() { }

        public ItemPrice(ICurrency amount, int level = 0)
        {
            Currencies = new List<ICurrency> { amount };
            Level = level;
        }

        public ItemPrice(ItemPriceConfig config)
        {
            Level = config.Level;
            Currencies = config.Currencies;
            
            // A config without resources gets an empty list, so the extensions below can enumerate
            // it.
            Resources = config.Resources?.Select(pair => new Resource(pair.Key, pair.Value)).ToList() ?? new List<Resource>();
        }

        public int Level { get; set; }
    }
    
    public static class ItemPriceExtensions
    {
        /// <summary>
        /// True only for exactly one currency that is Coins with no resources; an empty price
        /// returns false.
        /// </summary>
        public static bool IsCoinsOnly(this ItemPrice price)
        {
            if (price.Resources.Any()) return false;
            if (price.Currencies.Count > 1) return false;

            var coins = price.Currencies.OfType<Coins>().FirstOrDefault();
            if (coins == null) return false;

            return true;
        }
        
        /// <summary>
        /// Same rule as IsCoinsOnly, with FitBucks as the single required currency.
        /// </summary>
        public static bool IsBucksOnly(this ItemPrice price)
        {
            if (price.Resources.Any()) return false;
            if (price.Currencies.Count > 1) return false;

            var bucks = price.Currencies.OfType<FitBucks>().FirstOrDefault();
            if (bucks == null) return false;

            return true;
        }
        
        /// <summary>
        /// True only when there are no currencies and at least one resource.
        /// </summary>
        public static bool IsResourcesOnly(this ItemPrice price)
        {
            if (price.Currencies.Any()) return false;
            return price.Resources.Any();
        }

        public static Coins Coins(this ItemPrice price)
        {
            // Returns null when the price has no Coins entry.
            return price.Currencies.OfType<Coins>().FirstOrDefault();
        }
        
        public static FitBucks FitBucks(this ItemPrice price)
        {
            return price.Currencies.OfType<FitBucks>().FirstOrDefault();
        }
        
        public static FitBucks ToFitBucks(this ItemPrice price)
        {
            // Example: a currency converting to 5 FitBucks plus 2 units of a resource rated 3
            // gives 5 + 6 = 11.
            int amount = price.Currencies.Sum(currency => currency.ToFitBucks().Amount);
            amount += price.Resources.Sum(resource => CurrencyExchange.RecourcePriceInFitbucks(resource.Type) * resource.Amount);
                
            return new FitBucks(amount);
        }
    }
}
