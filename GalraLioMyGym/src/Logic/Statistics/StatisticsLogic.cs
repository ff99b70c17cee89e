/*
 * Holds a private handler for a finished exercise. It decides whether the exercise counts as a
 * player-driven visitor exercise and, if so, logs an error when the equipment or exercise is null.
 * The constructor and Destroy do nothing.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests;


using GalraLio.MyGym.Network;
using RoomType = GalraLio.MyGym.Data.Room.RoomType;

namespace GalraLio.MyGym.Logic.Statistics
{
    public class StatisticsLogic
    {
        public StatisticsLogic()
        {
        }

        public void Destroy()
        {
        }

        private void OnCharacterFinishingExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            // && binds tighter than ||, so only the Trainer case also needs the EndsInOffline flag
            // clear. Player, Auto and DebugAutoPlay count whatever the flags, and the person must
            // be a PersonVisitor in every case.
            var isPlayerVisitorExercise = person is PersonVisitor 
                && (initiator == ExerciseInitiator.Player 
                    || initiator == ExerciseInitiator.Auto 
                    || initiator == ExerciseInitiator.DebugAutoPlay 
                    || initiator == ExerciseInitiator.Trainer && (flags & ExerciseFlags.EndsInOffline) == 0);

            if (isPlayerVisitorExercise)
            {
                var ok = equipment != null && exercise != null;
                if (!ok)
                {
                    // Names whichever argument is null and prints an empty string for the other.
                    Debug.LogErrorFormat("Statistics:OnPersonEndExercise : {0} {1}",
                        equipment == null ? "equipment is NULL" : "", exercise == null ? "exercise is NULL" : "");
                    return;
                }
            }
        }
    }
}
