/*
 * Tracks one person for a tutorial about skipping an exercise. The first person passed to
 * OnOverheadSpawned becomes the target and raises onOverheadShown. Later end-of-exercise
 * notifications for that same person id raise onExerciseFinished. The class is marked obsolete,
 * reports IsNeeded as false and may repeat, and Start and OnDestroy only defer to the base class.
 */
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Extensions;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Log;
using GalraLio.MyGym.Logic.Persons;
using UnityEngine.Events;
using IPersonManager = GalraLio.MyGym.Logic.Persons.IPersonManager;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
   [Obsolete]
   public class TutorSequenceSkipExercise : TutorSequenceBase
   {
      public override string ID => "TutorSkipExercise";
      public override bool IsNeeded => false;
      public override bool NeedBlockGameSave => false;
      public override bool NeedBlockHUD => false;
      public override bool IsRepeatable => true;

      // fields -----------------------------------------------------------------------------------
      private IPersonInfo targetPerson;
      private readonly UnityEvent onOverheadShown = new UnityEvent();
      private readonly UnityEvent onExerciseFinished = new UnityEvent();

      // public -----------------------------------------------------------------------------------
      public override void OnDestroy()
      {
         base.OnDestroy();
      }

      public override void Start()
      {
         base.Start();
      }

      // private ----------------------------------------------------------------------------------
      private void OnCharacterEndedExerciseEvent(Person person, Estate.Equipment equipment, Data.Exercise exercise,
         Data.Person.ExerciseInitiator initiator, ExerciseFlags flags)
      {
         // Both a target and a matching id are required, so exercise endings before any overhead
         // has spawned, or by other people, are ignored.
         if (targetPerson != null && person.id == targetPerson.id)
            onExerciseFinished?.Invoke();
      }

      private void OnOverheadSpawned(IPersonInfo person)
      {
         // Only the first spawned overhead is taken; later calls keep the existing target and do
         // not raise the event again.
         if (targetPerson == null)
         {
            targetPerson = person;
            onOverheadShown?.Invoke();
         }
      }
   }
}
