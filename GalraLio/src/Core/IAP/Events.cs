#if UNITY_PURCHASING
using UnityEngine.Purchasing;

namespace Core.IAP
{
    public delegate bool ProcessPurchaseEvent(Product product, string storeID);
    public delegate void PurchaseFailedEvent(Product product, PurchaseFailureReason failureReason);
}
#endif
