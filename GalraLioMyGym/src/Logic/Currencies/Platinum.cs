/*
 * Platinum currency, whose bucks value is read from the balance data's platinum-to-bucks rate on
 * every access.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
	using GalraLio.MyGym.Data;

	public class Platinum : Currency<Platinum>
	{
		public Platinum(int amount) : base(amount)
		{
		}

		public Platinum() : base()
		{
		}

		public override CurrencyType Type { get { return CurrencyType.Platinum; } }
		public override float BucksExchangeRate { get { return DataTables.instance.balanceData.Costs.platinumToBucksRate; } }
	}
}
