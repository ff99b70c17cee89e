using System.Diagnostics;

namespace GalraLio.MyGym.Core.Custom
{
    /// <summary>
    /// Measures how long the game takes to start: it runs from its creation (bind it as a single
    /// instance when the application starts) until RemoveSplashAsyncCommand stops it as the splash
    /// goes away.
    /// </summary>
    public class StartupWatch : Stopwatch
    {
        public StartupWatch()
        {
            Start();
        }
    }
}
