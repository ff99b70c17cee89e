/*
 * A typed currency amount together with its exchange rate to bucks.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
	public interface ICurrency : IHasAmount
	{
		int Amount { get; }
		CurrencyType Type { get; }
		float BucksExchangeRate { get; }
	}
}
