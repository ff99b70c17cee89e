/*
 * Xmas snowflake currency, with the lowest bucks exchange rate of the three: 2.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Modules.Xmas.Currencies
{
    public class Snowflakes : Currency<Snowflakes>
    {
        public override CurrencyType Type => CurrencyType.Xmas18Snowflakes;

        public override float BucksExchangeRate => 2;
    }
}
