/*
 * Handles Unity IAP products: processes a purchase with its store id asynchronously, and reacts to
 * a failure given its reason.
 */
using System.Threading.Tasks;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
	public interface IPurchaseProcessor
	{
		Task<bool> ProcessInAppPurchase(Product product, string storeId);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}
}
