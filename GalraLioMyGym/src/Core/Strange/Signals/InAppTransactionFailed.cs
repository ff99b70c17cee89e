/*
 * Signal carrying the InAppItem concerned as its single argument.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class InAppTransactionFailed : Signal<InAppItem> {}
}
