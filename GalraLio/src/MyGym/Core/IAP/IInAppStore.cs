/*
 * Declares store setup, fake store UI mode, purchase requests with optional payload, product
 * lookup through an out parameter, and a settable purchase processor.
 */
using GalraLio.MyGym.Logic.Shop.Facade;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
	public interface IInAppStore
	{
		void Init();
		void SetFakeStoreUiMode (FakeStoreUIMode fakeStoreUiMode);
		bool InitiatePurchaseRequest (string iapProductId, string payload = null);
		bool GetProductInfo (string iapId, out ProductInfo info);

		bool IsInitialized { get; }
		IPurchaseProcessor PurchaseProcessor { get; set; }
	}
}
