using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Facade;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
	/// <summary>
	/// The in-app store as the game uses it: initialization, product info, purchase requests and
	/// the purchases the store still holds from an earlier session.
	/// </summary>
	public interface IIapStore
	{
		void Init();
		void SetFakeStoreUiMode(FakeStoreUIMode fakeStoreUiMode);
		/// <summary>
		/// payload is optional and defaults to null.
		/// </summary>
		bool InitiatePurchaseRequest(string iapProductId, string payload = null);
		bool GetProductInfo(string iapId, out ProductInfo info);

		bool IsInitialized { get; }
		/// <summary>Initialization has ended, whether it succeeded or not.</summary>
		bool CompletedInit { get; }
		/// <summary>The products and pending purchases have been fetched from the store.</summary>
		bool FetchCompleted { get; }
		/// <summary>Raised when initialization ends, with whether it succeeded.</summary>
		event Action<bool> InitializeComplete;
		/// <summary>Purchases the store reported that are not processed yet.</summary>
		List<Product> PendingProducts { get; }
		IPurchaseProcessor PurchaseProcessor { get; set; }
	}
}
