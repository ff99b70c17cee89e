/*
 * Builds Account instances, either from a saved model or from a currency and starting amount, and
 * passes each one through the binder's injector before returning it so its injected members are
 * set.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
	public class StrangeAccountFactory : IAccountFactory
	{
		[Inject]
		public IInjectionBinder Binder { get; set; }
		
		public Account Create( AccountSaveModel saveModel )
		{
			var account = new Account( saveModel );
			Binder.injector.Inject( account, false );
			return account;
		}

		public Account Create( CurrencyType currency, int amount )
		{
			var account = new Account( currency, amount );
			Binder.injector.Inject( account, false );
			return account;
		}
	}
}
