/*
 * Sends a "Quit" analytics event, with 1 for a critical error or 0 otherwise, and then quits the
 * application.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
    public class QuitCommand : Command
    {
        [Inject]
        public bool CriticalError
        {
            get;
            set;
        }

        [Inject]
        public IAnalytics Analytics
        {
            get;
            set;
        }

        public override void Execute()
        {
            // The null-conditional lets the quit still happen when no analytics instance is
            // present.
            Analytics?.GameEvent("Quit", "IsCriticalError", CriticalError ? 1 : 0);
            UnityEngine.Application.Quit();
        }
    }
}
