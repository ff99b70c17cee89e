/*
 * StrangeIoC signal dispatched with a single Equipment item as its payload.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;
    using Logic.Estate;

    [Implements]
    public class EquipDecorBought : Signal<Equipment>
    {
    }
}
