namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;

    /// <summary>
    /// Dispatched by GameModeContext when it launches; starts the game-scene start-up sequence
    /// (logic/presenter pairs, standalone logic, one frame, loading).
    /// </summary>
    public class GameSceneStartedSignal : Signal
    {
    }
}
