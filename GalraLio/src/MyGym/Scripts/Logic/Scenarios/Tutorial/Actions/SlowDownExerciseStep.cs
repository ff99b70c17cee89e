/*
 * Sets the current exercise of the character in the Person variable to zero duration on enter, and
 * to DurationAfterFinish seconds on exit.
 */
using System;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SlowDownExerciseStep : TutorialStep
    {
        public float DurationAfterFinish;
        public FsmGameObject Person;

        [Inject]
        public GalraLio.MyGym.Logic.Persons.IPersonManager PersonManager { get; set; }

        private Person person;
        public override void OnEnter()
        {
            base.OnEnter();
            // The Person record is cached so OnExit changes the same character.
            person = PersonManager.GetPerson(Person.Value.GetComponent<ICharacterActor>().id);
            TaskExercise task = person.FindTask<TaskExercise>(true);
            // new TimeSpan() is zero. The null-conditional skips characters with no exercise task.
            task?.UpdateDuration(new TimeSpan());
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            TaskExercise task = person.FindTask<TaskExercise>(true);
            // The time is in seconds. For example, a DurationAfterFinish of 3 gives a three-second
            // duration.
            task?.UpdateDuration(TimeSpan.FromSeconds(DurationAfterFinish));
        }
    }
}
