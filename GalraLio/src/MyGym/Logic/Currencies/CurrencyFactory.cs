/*
 * Builds ICurrency instances by looking up a creation function for the requested type. The table
 * starts with Coins and FitBucks and can be extended or overridden with Add. Create throws
 * ArgumentException for a negative amount or a type with no registered creator.
 */
using System;
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Currencies
{
  public class CurrencyFactory
  {
    private readonly Dictionary<CurrencyType, Func<int, ICurrency>> creators = new Dictionary<CurrencyType, Func<int, ICurrency>> ()
    {
      {CurrencyType.Coins, Coins.Create},
      {CurrencyType.FitBucks, FitBucks.Create},
    };

    public ICurrency Create(CurrencyType type, int amount)
    {
      // Zero passes this check; for example, an amount of -5 throws.
      if (amount < 0)
      {
        throw new ArgumentException($"Currency amount should be less than 0. You asked for {amount} {type}. Not cool.",nameof(amount));
      }

      if (!creators.ContainsKey(type))
      {
        throw new ArgumentException($"Currency type ({type}) is not known to this factory. You should call Add method before trying to create currencies.");
      }

      return this.CreateImpl(type, amount);
    }

    private ICurrency CreateImpl(CurrencyType type, int amount)
    {
      return this.creators[type].Invoke(amount);
    }

    /// <summary>
    /// Assigning by key replaces an existing creator instead of throwing on a duplicate type.
    /// </summary>
    public void Add(CurrencyType currType, Func<int, ICurrency> subFactory)
    {
      this.creators[currType] = subFactory;
    }

    public ICurrency CreateCoins(CurrencyType type, int amount)
    {
      return this.Create(CurrencyType.Coins, amount);
    }
  }
}
