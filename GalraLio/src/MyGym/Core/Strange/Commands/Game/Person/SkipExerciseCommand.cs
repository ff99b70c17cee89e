/*
 * Skips the injected person's exercise by having the person manager deselect that person if
 * selected, and then resetting the person's tasks.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Persons;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Game.Person
{
	public class SkipExerciseCommand : Command
	{
		[Inject]
		public Logic.Persons.Person Person { get; set; }
		[Inject] public IPersonManager PersonManager { get; set; }
		
		public override void Execute()
		{
			SimpleSkip();
		}

		void SimpleSkip()
		{
			PersonManager.DeselectCharacterIfSelectedRequest(Person.id);

			Person.ResetTasks();
		}

		void AnimatedSkip()
		{

		}
	}
}
