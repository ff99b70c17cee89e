/*
 * Currency kinds with fixed explicit values, from None at 0 up to 9, including seasonal ones.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
	public enum CurrencyType
	{
		None = 0,
		Coins = 1,
		FitBucks = 2,
		XmasCandies = 3,
		XmasToys = 4,
		XmasSnowflakes = 5,
		Platinum = 6,
		Xmas18Candies = 7,
		Xmas18Toys = 8,
		Xmas18Snowflakes = 9
	}
}
