namespace GalraLio.MyGym.Logic.Currencies
{
  /// <summary>
  /// TSelf lets + and Create return the concrete type; new() is needed to build it.
  /// </summary>
  public abstract class Currency<TSelf> : ICurrency where TSelf : Currency<TSelf>, new()
  {
    protected Currency() { }

    protected Currency(int amount) : this()
    {
      this.Amount = amount;
    }

    public int Amount { get; private set; }

    /// <summary>
    /// Return new currency instance of the same type with a total amount of left.Amount + right.Amount
    /// Both currencies should be of the same type
    /// </summary>
    public static Currency<TSelf> operator +(Currency<TSelf> left, Currency<TSelf> right)
    {
      // Builds a new instance and leaves both operands unchanged. In an unchecked context the int
      // sum wraps past int.MaxValue.
      return new TSelf { Amount = left.Amount + right.Amount };
    }

    public static TSelf Create(int amount)
    {
      // No sign check here, so negative amounts pass through.
      return new TSelf() { Amount = amount };
    }

    public override string ToString()
    {
      return this.Amount.ToString();
    }

    public abstract CurrencyType Type { get; }

    public abstract float BucksExchangeRate { get; }
  }
}
