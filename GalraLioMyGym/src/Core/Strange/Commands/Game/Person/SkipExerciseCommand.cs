/*
 * Skips an exercise by calling SpeedUpExercise with 2f on the injected Person, and the command
 * completes as soon as that call returns.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Core.Strange.Commands.Game.Person
{
	public class SkipExerciseCommand : Command
	{
		[Inject] public Logic.Persons.Person Person { get; set; }

		public override void Execute()
		{
			AnimatedSkip();
		}

		void AnimatedSkip()
		{
			Person.SpeedUpExercise(2f);
		}
	}
}
