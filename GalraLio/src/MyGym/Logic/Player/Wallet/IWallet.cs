/*
 * Player wallet keyed by currency type: read an amount, add currency, check whether a spend is
 * possible, and spend.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Game.Resource;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
	public interface IWallet
	{
		int GetAmountOf(CurrencyType type);

		void Add(ICurrency currency);

		bool CanSpend(ICurrency currency);

		void Spend(ICurrency currency);
	}
}
