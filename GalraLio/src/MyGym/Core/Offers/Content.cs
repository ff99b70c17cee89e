/*
 * Holds a moment id, a quantity, a transaction id and a signature. Json.NET runs in opt-in mode,
 * so it reads and writes only the four JsonProperty members.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Offers
{
  [JsonObject(MemberSerialization.OptIn)]
  public class Content
  {
    /// <summary>
    /// Json.NET creates the object through this protected constructor and then fills the private
    /// setters.
    /// </summary>
    [JsonConstructor]
    protected Content()
    {
    }

    /// <summary>
    /// The values are set once here, and no public setter changes them later.
    /// </summary>
    public Content(string momentId, int quantity, string transactionId, string signature)
    {
      this.MomentId = momentId;
      this.Quantity = quantity;
      this.TransactionId = transactionId;
      this.Signature = signature;
    }

    [JsonProperty]
    public string MomentId { get; private set; }

    [JsonProperty]
    public int Quantity { get; private set; }

    [JsonProperty]
    public string TransactionId { get; private set; }

    [JsonProperty]
    public string Signature { get; private set; }

    public override string ToString() => string.Format("MomentId: {0}, Quantity: {1}, TransactionId: {2}, Signature: {3}", this.MomentId, this.Quantity, this.TransactionId, this.Signature);
  }
}
