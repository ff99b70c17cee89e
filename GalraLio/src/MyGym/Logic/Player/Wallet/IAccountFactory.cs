/*
 * Builds an Account either from its save model or from a currency and an amount.
 */
namespace GalraLio.MyGym.Logic.Player.Wallet
{
	public interface IAccountFactory
	{
		Account Create(AccountSaveModel saveModel);

		Account Create(Currencies.CurrencyType currency, int amount);
	}
}
