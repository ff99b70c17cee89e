/*
 * Coins currency, which converts to FitBucks at the rate read from the balance data costs.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Currencies
{
  public class Coins : Currency<Coins>
  {
    public Coins(int amount) : base(amount) { }

    public Coins() { }

    public override CurrencyType Type => CurrencyType.Coins;

    public override float BucksExchangeRate => DataTables.instance.balanceData.Costs.coinsToBucksRate;
  }
}
