/*
 * Asks the tutorial logic to start whichever sequences it considers needed, then completes.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
	public class StartNeededTutorialsCommand : Command
	{
		[Inject] public LogicTutorial LogicTutorial { get; set; }

		public override void Execute()
		{
			LogicTutorial.StartNeededSequences();
		}
	}
}
