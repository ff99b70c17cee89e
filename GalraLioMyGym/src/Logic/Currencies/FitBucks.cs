/*
 * FitBucks currency, the base unit for exchange, with a fixed bucks rate of one.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
	public class FitBucks : Currency<FitBucks>
	{
		public FitBucks(int amount) : base(amount)
		{
		}

		public FitBucks() : base()
		{
		}

		public override CurrencyType Type { get { return CurrencyType.FitBucks; } }
		public override float BucksExchangeRate { get { return 1; } }
	}
}
