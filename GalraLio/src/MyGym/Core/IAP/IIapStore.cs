using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
	/// <summary>
	/// The in-app store as the 009 code uses it: the store of IInAppStore, plus the state of its
	/// initialization and the purchases the store still holds from an earlier session.
	/// </summary>
	public interface IIapStore : IInAppStore
	{
		/// <summary>Initialization has ended, whether it succeeded or not.</summary>
		bool CompletedInit { get; }
		/// <summary>The products and pending purchases have been fetched from the store.</summary>
		bool FetchCompleted { get; }
		/// <summary>Raised when initialization ends, with whether it succeeded.</summary>
		event Action<bool> InitializeComplete;
		/// <summary>Purchases the store reported that are not processed yet.</summary>
		List<Product> PendingProducts { get; }
	}
}
