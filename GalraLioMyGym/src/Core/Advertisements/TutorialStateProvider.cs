/*
 * Reports whether any tutorial is running, answering false until LogicTutorial is assigned.
 */
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Logic.Tutorial;


namespace GalraLio.MyGym.Core.Advertisements
{
	public class TutorialStateProvider : ITutorialStateProvider
	{
		public LogicTutorial LogicTutorial{ get; set; }
		
		public bool IsAnyTutorialRunning => LogicTutorial?.IsAnyTutorialRunning ?? false;
	}
}
