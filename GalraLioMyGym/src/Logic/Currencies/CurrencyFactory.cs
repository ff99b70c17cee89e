/*
 * Maps each currency type to a creator that takes an amount, and builds currencies through that
 * map. The constructor registers Coins, Platinum and FitBucks. Create rejects a negative amount or
 * an unregistered type with ArgumentException before it calls the creator, so an amount of zero is
 * accepted.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
	using System;
	using System.Collections.Generic;

	public class CurrencyFactory
	{
		private readonly Dictionary<CurrencyType, Func<int, ICurrency>> creators = new Dictionary<CurrencyType, Func<int, ICurrency>>();

		public CurrencyFactory()
		{
			creators.Add(CurrencyType.Coins, Coins.Create);
			creators.Add(CurrencyType.Platinum, Platinum.Create);
			creators.Add(CurrencyType.FitBucks, FitBucks.Create);
		}

		public ICurrency Create(CurrencyType type, int amount)
		{
			if(amount < 0)
				throw new ArgumentException(string.Format("Currency amount should not be less than 0. You asked for {0} {1}. Not cool.", amount, type), "amount");
			if(!creators.ContainsKey(type))
				throw new ArgumentException(string.Format("Currency type ({0}) is not known to this factory. You should call Add method before trying to create currencies.", type));
			return CreateImpl(type, amount);
		}

		private ICurrency CreateImpl(CurrencyType type, int amount)
		{
			return creators[type](amount);
		}

		public void Add(CurrencyType currType, Func<int, ICurrency> subFactory)
		{
			// The indexer overwrites an existing creator for the type, where Dictionary.Add would
			// throw.
			creators[currType] = subFactory;
		}

		public ICurrency CreateCoins(CurrencyType type, int amount)
		{
			return Create(CurrencyType.Coins, amount);
		}
	}
}
