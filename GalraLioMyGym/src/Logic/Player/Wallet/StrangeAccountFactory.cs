/*
 * Builds accounts with plain constructors and then injects their dependencies through the Strange
 * injection binder, so each returned account already has its change signal set.
 */
using GalraLio.MyGym.Logic.Currencies;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class StrangeAccountFactory : IAccountFactory
    {
        [Inject] public IInjectionBinder Binder { get; set; }

        public Account Create(AccountSaveModel saveModel)
        {
            Account account = new Account(saveModel);
            // Without this injection the account's AccountValueChanged stays null and its first
            // dispatch would throw.
            Binder.injector.Inject(account, false);
            return account;
        }

        public Account Create(CurrencyType currency, int amount)
        {
            Account account = new Account(currency, amount);
            Binder.injector.Inject(account, false);
            return account;
        }
    }
}
