/*
 * Tutorial step that sets the person's exercise task duration to zero on entry and finishes. On
 * state exit it sets the duration to DurationAfterFinish seconds.
 */
using System;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SlowDownExerciseStep : TutorialStep
    {
        public float DurationAfterFinish;
        public FsmGameObject Person;
        
        [Inject]
        public IPersonManager PersonManager { get; set; }
        
        private Person person;
        
        public override void OnEnter()
        {
            base.OnEnter();
            // The person is kept in a field so OnExit can search its tasks again.
            person = PersonManager.GetPerson(Person.Value.GetComponent<ICharacterActor>().id);
            
            var task = person.FindTask<TaskExercise>(true);
            // With no exercise task found, the null-conditional call does nothing.
            task?.UpdateDuration(TimeSpan.Zero);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            var task = person.FindTask<TaskExercise>(true);
            // Example: DurationAfterFinish 2.5 gives a 2.5-second duration. This applies to
            // whatever exercise task the person has at exit time.
            task?.UpdateDuration(TimeSpan.FromSeconds(DurationAfterFinish));
        }
    }
}
