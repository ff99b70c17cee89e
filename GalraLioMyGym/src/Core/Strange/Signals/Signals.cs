/*
 * Parameterless signals for game scene loading, app start and readiness for social login; only
 * AppStarted carries [Implements].
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class GameSceneLoaded : Signal
    {        
    }

    [Implements]
    public class AppStarted : Signal
    {
    }

    public class ReadyForSocialLogin : Signal
    {
    }
}
