namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;

    /// <summary>
    /// Carries the platinum count now in storage; bound implicitly through [Implements].
    /// </summary>
    [Implements]
    public class PlatinumUpdated : Signal<int>
    {
    }
}
