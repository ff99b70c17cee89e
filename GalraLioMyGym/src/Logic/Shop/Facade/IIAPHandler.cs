/*
 * Declares in-app purchase callbacks for the initialization result with an optional failure
 * reason, for a processed purchase and for a failed purchase with its reason. IPurchaseProcessor
 * handles a store Product asynchronously and yields a bool.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine.Purchasing;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public delegate void IAPInitializedEvent(bool initialized, InitializationFailureReason? initializationFailureReason);

    public delegate void IAPProcessPurchaseEvent(BankShopItem item);

    public delegate void IAPPurchaseFailedEvent(BankShopItem item, PurchaseFailureReason failureReason);

    public interface IPurchaseProcessor
    {
        Task<bool> ProcessInAppPurchase(Product product, string storeId);
    }

}
