/*
 * Shared base for the game's currencies: an integer amount, plus a type and a bucks exchange rate
 * that each subclass supplies. The self-referencing generic parameter lets Create and the plus
 * operator build a new instance of the concrete subclass, so adding two Coins yields a fresh Coins
 * holding the sum. Neither operand is changed.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
	using GalraLio.MyGym.Data.PlayerProfile;
    using GalraLio.MyGym.Logic.PlayerProfile;

    public abstract class Currency<TSelf> : ICurrency, IHasAmount where TSelf : Currency<TSelf>, new()
	{
		// Written back from a save (a delayed reward's currency) through JsonProperty, the setter being private.
		[Newtonsoft.Json.JsonProperty]
		public int Amount { get; private set; }
		public abstract CurrencyType Type { get; }
		public abstract float BucksExchangeRate { get; }

		protected Currency()
		{
		}

		protected Currency(int amount) : this()
		{
			Amount = amount;
		}

		public static Currency<TSelf> operator +(Currency<TSelf> left, Currency<TSelf> right)
		{
			return new TSelf { Amount = left.Amount + right.Amount };
		}

		public static TSelf Create(int amount)
		{
			return new TSelf { Amount = amount };
		}

		public override string ToString()
		{
			return Amount.ToString();
		}
	}
}
