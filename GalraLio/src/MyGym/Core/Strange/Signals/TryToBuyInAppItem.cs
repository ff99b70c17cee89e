/*
 * Signal dispatched with the InAppItem that a purchase attempt is for.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using Logic.Shop.Items;
    using strange.extensions.signal.impl;

    [Implements]
    public class TryToBuyInAppItem : Signal<InAppItem>
    {
    }
}
