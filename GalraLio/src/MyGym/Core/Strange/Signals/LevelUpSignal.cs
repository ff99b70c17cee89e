using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    /// <summary>
    /// Fired with the player's new level; KiipOffersLogic listens to decide whether to record a
    /// moment.
    /// </summary>
    [Implements]
    public class LevelUpSignal : Signal<int>
    {
    }
}
