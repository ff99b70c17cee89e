/*
 * Extension helpers that turn an int into a currency, either typed through Currency<T>.Create or
 * by CurrencyType through the settable CurrencyFactory, and that convert any currency into
 * FitBucks.
 */
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;

namespace GalraLio.Utils
{
    public static class CurrencyExt
    {
        public static CurrencyFactory CurrencyFactory { get; set; }

        ///<summary>
        /// Creates a currency T from an amount.
        ///</summary>
        public static T Of<T>(this int amount) where T : Currency<T>, new()
        {
            return Currency<T>.Create(amount);
        }

        public static ICurrency Of(this int amount, CurrencyType type)
        {
            // CurrencyFactory must be assigned before this overload is used.
            return CurrencyFactory.Create(type, amount);
        }

        public static FitBucks ToFitBucks(this ICurrency currency)
        {
            // Rounds up: an Amount of 5 at a rate of 0.3 gives 1.5, which becomes 2 FitBucks.
            int value = Mathf.CeilToInt(currency.Amount * currency.BucksExchangeRate);
            
            return value.Of<FitBucks>();
        }
    }
}
