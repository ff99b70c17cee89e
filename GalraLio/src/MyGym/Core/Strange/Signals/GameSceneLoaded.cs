/*
 * Parameterless signal that PresenterSpawner dispatches from its Start method.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using strange.extensions.signal.impl;

    public class GameSceneLoaded : Signal
    {
    }
}
