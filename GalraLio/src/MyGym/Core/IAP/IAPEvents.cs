using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// Asks the game to process a bought product; returns true when the purchase may be confirmed
    /// to the store now, false to keep it pending.
    /// </summary>
    public delegate bool ProcessPurchaseEvent(Product product, string storeID);

    public delegate void PurchaseFailedEvent(Product product, PurchaseFailureReason failureReason);
}
