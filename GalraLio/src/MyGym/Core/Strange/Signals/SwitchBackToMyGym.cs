namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;

    /// <summary>
    /// Leaves another player's gym for the player's own (the back button or the demo club's exit).
    /// No payload.
    /// </summary>
    public class SwitchBackToMyGym : Signal
    {
    }
}
