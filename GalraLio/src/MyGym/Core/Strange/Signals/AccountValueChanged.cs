/*
 * StrangeIoC signal that passes an AccountChangedArgs payload to its listeners.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;
    using Logic.Player.Wallet;

    [Implements]
    public class AccountValueChanged : Signal<AccountChangedArgs>
    {
    }
}
