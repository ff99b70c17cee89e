/*
 * Xmas toy currency with a bucks exchange rate of 4, between the others.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Modules.Xmas.Currencies
{
    public class Toys : Currency<Toys>
    {
        public override CurrencyType Type => CurrencyType.Xmas18Toys;

        public override float BucksExchangeRate => 4;
    }
}
