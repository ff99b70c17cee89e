/*
 * Loading and startup signals: only PerformingLoadingStep carries data, a LoadingStep, while the
 * splash, startup sequence and tutorial signals carry nothing.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class PerformingLoadingStep : Signal<LoadingStep>
    {
    }

    public class ShowSplash : Signal
    {
    }

    public class RemoveSplash : Signal
    {
    }

    public class InitialStartUpSequence : Signal
    {        
    }

    public class UsualStartupSequence : Signal
    {        
    }

    public class InitialTutorialsFinished : Signal
    {        
    }
}
