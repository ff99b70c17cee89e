/*
 * Xmas candy currency, with the highest bucks exchange rate of the three: 8.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Modules.Xmas.Currencies
{
    public class Candies : Currency<Candies>
    {
        public override CurrencyType Type => CurrencyType.Xmas18Candies;

        public override float BucksExchangeRate => 8;
    }
}
