/*
 * Coins currency, whose bucks value is read from the balance data's coins-to-bucks rate on every
 * access.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
	using GalraLio.MyGym.Data;

	public class Coins : Currency<Coins>
	{
		public Coins(int amount) : base(amount)
		{
		}

		public Coins() : base()
		{
		}

		public override CurrencyType Type { get { return CurrencyType.Coins; } }
		public override float BucksExchangeRate { get { return DataTables.instance.balanceData.Costs.coinsToBucksRate; } }
	}
}
