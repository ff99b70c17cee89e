using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Trainers;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// Replays on load what the trainers of one room did with their clients while the game was
    /// closed. It is built before persons run their post-load step, so it sees when each client's
    /// saved exercise ends; Simulate runs after that step, when finished exercises are already
    /// ended. Each trainer then takes its in-progress clients one after another: a client starts
    /// its next exercise a random while (offlineExerciseAddTimeMin..Max) after both the client is
    /// free and the trainer has started the previous client, and the exercise lasts its duration
    /// times a random multiplier (offlineExerciseMultiplyTimeMin..Max). Exercises starting before
    /// the load time are replayed through Person.DoOfflineExercise with the Trainer initiator, which
    /// marks them StartsInOffline and, when they end before the load time, EndsInOffline. Nothing
    /// happens when less than offlineTrainerActivationMinPassedTime has passed.
    /// </summary>
    public class OfflineTrainer
    {
        private readonly RoomType roomType;
        private readonly IDictionary<int, Equipment> equipments;
        private readonly IDictionary<int, Person> persons;
        private readonly DateTime loadTimeUTC;
        private readonly TimeSpan timePassedSinceSave;

        /// <summary>
        /// Keyed by client id: the time the client is free for a new exercise, i.e. the save time,
        /// or the end of the exercise the client was doing when the game was saved.
        /// </summary>
        private readonly Dictionary<int, DateTime> clientFreeTimes = new Dictionary<int, DateTime>();

        private static BalanceData.CharactersBalance.TrainersBalance balance =>
            DataTables.instance.balanceData.Characters.Trainers;

        private bool isActive => timePassedSinceSave >= balance.offlineTrainerActivationMinPassedTime;

        private DateTime saveTimeUTC => loadTimeUTC - timePassedSinceSave;

        public OfflineTrainer(RoomType roomType, IDictionary<int, Equipment> equipments, IDictionary<int, Person> persons, DateTime loadTimeUTC, TimeSpan timePassedSinceSave)
        {
            this.roomType = roomType;
            this.equipments = equipments;
            this.persons = persons;
            this.loadTimeUTC = loadTimeUTC;
            this.timePassedSinceSave = timePassedSinceSave;

            if (!isActive)
                return;

            foreach (var trainer in GetTrainers())
            {
                foreach (var slot in trainer.clients.Where(c => c.assigned))
                {
                    var client = slot.client;
                    var freeTime = saveTimeUTC;
                    // A saved exercise with a known end keeps the client busy until that end;
                    // an open-ended one (MaxValue) keeps it busy past the load time.
                    if (client.isTraining && client.exerciseEndTime != DateTime.MinValue && client.exerciseEndTime > freeTime)
                        freeTime = client.exerciseEndTime;
                    clientFreeTimes[client.id] = freeTime;
                }
            }
        }

        public void Simulate()
        {
            if (!isActive)
                return;

            foreach (var trainer in GetTrainers())
            {
                SimulateTrainer(trainer);
            }
        }

        private IEnumerable<PersonTrainer> GetTrainers()
        {
            return persons.Values
                .OfType<PersonTrainer>()
                .Where(t => t.roomType == roomType && t.state != PersonState.Sentenced && t.state != PersonState.Leaving && t.clients != null)
                .ToArray();
        }

        private void SimulateTrainer(PersonTrainer trainer)
        {
            // The trainer's own clock: the time it started its last client's exercise.
            var trainerTime = saveTimeUTC;
            var doneClients = new HashSet<int>();

            while (true)
            {
                // The client that has been free the longest is taken next.
                var client = trainer.clients
                    .Where(c => c.state == TrainerClientType.InProgress)
                    .Select(c => c.client)
                    .Where(c => !doneClients.Contains(c.id) && clientFreeTimes.ContainsKey(c.id))
                    .OrderBy(c => clientFreeTimes[c.id])
                    .FirstOrDefault();

                if (client == null)
                    return;

                var startTime = Max(trainerTime, clientFreeTimes[client.id]) + RandomTime(balance.offlineExerciseAddTimeMin, balance.offlineExerciseAddTimeMax);

                if (startTime >= loadTimeUTC || !client.CanSetTask)
                {
                    doneClients.Add(client.id);
                    continue;
                }

                var equipment = client.SelectTrainingEquipmentCandidateAndExercise(equipments.Values, out var exercise);
                if (equipment == null || exercise == null)
                {
                    doneClients.Add(client.id);
                    continue;
                }

                var duration = TimeSpan.FromSeconds(exercise.duration.TotalSeconds * Random.Range(balance.offlineExerciseMultiplyTimeMin, balance.offlineExerciseMultiplyTimeMax));

                if (!client.DoOfflineExercise(out var refusedToEnd, equipment, exercise, startTime, loadTimeUTC, ExerciseInitiator.Trainer, duration)
                    || refusedToEnd
                    || client.state != PersonState.ExerciseComplete)
                {
                    // Failed, refused to end, or still running at the load time: this client is
                    // left as it is.
                    doneClients.Add(client.id);
                    continue;
                }

                trainerTime = startTime;
                clientFreeTimes[client.id] = startTime + duration;
            }
        }

        private static TimeSpan RandomTime(TimeSpan min, TimeSpan max)
        {
            return TimeSpan.FromSeconds(Random.Range((float)min.TotalSeconds, (float)max.TotalSeconds));
        }

        private static DateTime Max(DateTime a, DateTime b)
        {
            return a > b ? a : b;
        }
    }
}
