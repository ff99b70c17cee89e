/*
 * Signal carrying an InAppItem argument, with an Implements attribute naming StrangeSignalBinder.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements(typeof(StrangeSignalBinder))]
    public class InAppTransactionSuccessful : Signal<InAppItem>
    {
    }
}
