/*
 * Reports whether any tutorial is running, and treats a missing LogicTutorial as none running.
 */
#region

using GalraLio.MyGym.Logic.Tutorial;

#endregion

namespace GalraLio.MyGym.Core.Advertisement
{
    public class TutorialStateProvider : ITutorialStateProvider
    {
        public LogicTutorial LogicTutorial { get; set; }

        public bool IsAnyTutorialRunning
        {
            get { return LogicTutorial?.IsAnyTutorialRunning == true; }
        }
    }
}
