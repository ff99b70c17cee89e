/*
 * FitBucks currency, the reference unit whose exchange rate to bucks is fixed at 1.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
  public class FitBucks : Currency<FitBucks>
  {
    public FitBucks(int amount) : base(amount) { }

    public FitBucks() { }

    public override CurrencyType Type => CurrencyType.FitBucks;

    public override float BucksExchangeRate => 1f;
  }
}
