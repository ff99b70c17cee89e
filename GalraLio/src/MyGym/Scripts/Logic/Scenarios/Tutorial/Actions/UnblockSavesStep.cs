/*
 * Dispatches the UnblockSaves signal only while the game is on its initial save, then finishes in
 * both cases.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
		public class UnblockSavesStep : TutorialStep
		{
				public UnblockSavesStep()
				{
				}

				[Inject]
				public UnblockSaves UnblockSaves { get; set; }
				
				[Inject]
				public Game Game { get; set; }

				public override void OnEnter()
				{
						base.OnEnter();
						if (Game.IsInitialSave)
						{
								UnblockSaves.Dispatch();
						}
						Finish();
				}
		}
}
