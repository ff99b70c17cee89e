/*
 * Parameterless signal; analytics routers listen to it to tear down their subscriptions.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange
{
    public class GameModeContextRemoved : Signal
    {

    }
}
