/*
 * Signal carrying a Unity Purchasing Product and its PurchaseFailureReason to listeners.
 */
using strange.extensions.signal.impl;

using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class PurchaseFailed : Signal<Product, PurchaseFailureReason> {}
}
