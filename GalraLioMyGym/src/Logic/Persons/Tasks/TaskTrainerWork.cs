/*
 * Drives a trainer through serving its training clients, using a state machine that advances on
 * each update. For each client it walks over and talks for a random time. The client then picks
 * equipment and an exercise, and the trainer leads the client there and queues the workout.
 * Afterwards it returns to play support animations, followed by a cooldown. Walks run as child
 * TaskGoto tasks, while the support animation steps advance through event callbacks. If the served
 * client changes, the cycle resets. Failing twice on the same client with no success in between
 * cancels the task.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.Rooms;
using UnityEngine;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public class TaskTrainerWork : Task
    {
        /// <summary>
        /// Steps of the per-client cycle; Finished hands control to client selection at the end of
        /// OnUpdate.
        /// </summary>
        private enum State
        {
            Initial,
            WalkToClient,
            Conversation,
            WalkToEquipment,
            AwaitClientNearEquipment,
            QueueTraining,
            WaitForTrainingStart,
            RotatingTowardsClientForSupport,
            TrainSupport,
            SupportCooldown,
            Finished
        }
        
        private State state;
        private int equipmentCandidateId;
        /// <summary>
        /// Exercise the client chose together with the equipment at equipmentCandidateId; used when
        /// queuing and for the support animation tier.
        /// </summary>
        private Exercise exerciseCandidate;
        private int trainingPersonId;
        /// <summary>
        /// First client that could not be trained since the last success; Reset() leaves it alone,
        /// so it survives switching between clients.
        /// </summary>
        private int firstFailedToTrainCandidateId;
        /// <summary>
        /// Shared countdown in seconds for conversation, waiting near equipment, waiting before
        /// support and support cooldown, reduced by dt in whichever state owns it.
        /// </summary>
        private float timeout;

        protected PersonTrainer person => (PersonTrainer)Person;

        public TaskTrainerWork()
        {
            Reset();
            firstFailedToTrainCandidateId = PersonData.InvalidId;
        }

        /// <summary>
        /// Interruptible only while no client is in progress.
        /// </summary>
        protected override bool isInterruptable => GetCurrentTrainingClient() == null;
        protected override UpdateResult OnUpdate(float dt)
        {
            var client = GetCurrentTrainingClient();
            if (client != null)
            {
                if (trainingPersonId == PersonData.InvalidId)
                {
                    trainingPersonId = client.id;
                }
                else if (trainingPersonId != client.id)
                {
                    // A different client replaced the one being served: the cycle is dropped,
                    // following stops, and client is cleared so control falls through to picking
                    // the next client.
                    Reset();
                    person.SetClientsFollow(false);
                    client = null;
                }
            }

            if (client != null)
            {
                switch (state)
                {
                    // A client who is not yet training has its tasks cleared before the trainer
                    // walks over; both branches go to WalkToClient.
                    case State.Initial:
                        if (client.isTraining)
                        {
                            WalkToTrainingClient(client);
                            state = State.WalkToClient;
                        }
                        else
                        {
                            client.ResetTasks();
                            WalkToTrainingClient(client);
                            state = State.WalkToClient;
                        }

                        return UpdateResult.Running;

                    case State.WalkToClient:
                        // A client already working out gets support straight away, with no
                        // conversation.
                        if (client.isTraining)
                        {
                            EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                            SupportTrainingClient(client);
                            return UpdateResult.Running;
                        }
                        
                        var distance = RoomCoordinates.Distance(person.position, client.position);
                        if (distance <= DataTables.instance.balanceData.Characters.Trainers.interactionCloseEnoughDistance)
                        {
                            EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                            EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(client);
                            CharacterLookAtEvent.Send(person, new PersonDestination(client, 1.0f));
                            CharacterLookAtEvent.Send(client, new PersonDestination(person, 1.0f));
                            PlayEmoteAnimationEvent.Send(person, AnimationSocial.Talk5, -1, false);
                            PlayEmoteAnimationEvent.Send(client, AnimationSocial.Talk5, -1, false);
                            // The lower bound is raised to at least Mathf.Epsilon, so the talk
                            // always lasts at least one countdown step.
                            timeout = UnityEngine.Random.Range(Math.Max(Mathf.Epsilon, DataTables.instance.balanceData.Characters.Trainers.prepareInteractionMinTime), DataTables.instance.balanceData.Characters.Trainers.prepareInteractionMaxTime);
                            state = State.Conversation;
                            return UpdateResult.Running;
                        }
                        else
                        {
                            // Too far away: a zero timeout skips the talk, so the next update goes
                            // straight to equipment selection.
                            Debug.LogWarningFormat("Not close enough to start conversation with a client (training: {0}), skipping it.", client.isTraining);
                            timeout = 0;
                            state = State.Conversation;
                            return UpdateResult.Running;
                        }

                    case State.Conversation:
                        if (timeout <= 0)
                        {
                            EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                            EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(client);
                            var equipmentCandidate = client.SelectTrainingEquipmentCandidateAndExercise(person.EquipmentManager.Equipments.Values, out exerciseCandidate);
                            if (equipmentCandidate != null && trainingPersonId == client.id) // Check that client did not cancel training while we were conversing with him
                            {
                                equipmentCandidateId = equipmentCandidate.id;
                                state = State.WalkToEquipment;
                                WalkEveryoneToEquipment(equipmentCandidate, client);
                            }
                            else
                            {
                                // Example with clients A and B: A fails and is recorded, B fails
                                // and A stays recorded, A fails again and the task is cancelled. A
                                // successful queue or a support run clears the record.
                                if (firstFailedToTrainCandidateId == client.id)
                                {
                                    person.FailedToTrainAnyClient();
                                    return UpdateResult.Canceled;
                                }
                                
                                if (firstFailedToTrainCandidateId == PersonData.InvalidId)
                                {
                                    firstFailedToTrainCandidateId = client.id;
                                }

                                state = State.Finished;
                            }
                        }
                        else
                        {
                            timeout -= dt;
                        }
                        return UpdateResult.Running;

                    // The trainer faces the client and starts the wait near the equipment; a
                    // cancelled walk instead moves the state to Finished through OnChildFinished.
                    case State.WalkToEquipment:
                        CharacterLookAtEvent.Send(person, new PersonDestination(client, 1.0f));
                        timeout = DataTables.instance.balanceData.Characters.Trainers.awaitNearEquipmentTime;
                        state = State.AwaitClientNearEquipment;
                        return UpdateResult.Running;
                        
                    case State.AwaitClientNearEquipment:
                        if (timeout <= 0)
                        {
                            state = State.QueueTraining;
                        }
                        else
                        {
                            // The countdown runs only while the client has no walk task, so
                            // waiting starts once the client stops walking.
                            var gotoTask = client.FindTask<TaskGoto>(true);
                            if (gotoTask == null)
                            {
                                timeout -= dt;
                            }
                        }

                        return UpdateResult.Running;
                        
                    case State.QueueTraining:
                        // Equipment is looked up again by id because it may have left the manager;
                        // the exercise's own duration is passed as the custom duration, and the
                        // client walks with trainer-specific move settings.
                        person.SetClientsFollow(false);
                        if (
                            person.EquipmentManager.Equipments.TryGetValue(equipmentCandidateId, out var equipment) &&
                            client.TryToUseEquipment(
                                equipment,
                                exerciseCandidate,
                                ExerciseInitiator.Trainer,
                                customDuration: exerciseCandidate.duration,
                                DataTables.instance.balanceData.Characters.Trainers.ClientMoveToEquipmentToWork))
                        {
                            state = State.WaitForTrainingStart;
                            firstFailedToTrainCandidateId = PersonData.InvalidId;
                            timeout = DataTables.instance.balanceData.Characters.Trainers.supportBeginCooldownTime;
                            return UpdateResult.Running;
                        }
                        else
                        {
                            // After a refusal the client chooses again; only a different piece of
                            // equipment restarts the walk, otherwise the cycle ends.
                            var nextEquipmentCandidate = client.SelectTrainingEquipmentCandidateAndExercise(person.EquipmentManager.Equipments.Values, out exerciseCandidate);
                            if (nextEquipmentCandidate != null && nextEquipmentCandidate != equipment)
                            {
                                equipmentCandidateId = nextEquipmentCandidate.id;
                                state = State.WalkToEquipment;
                                WalkEveryoneToEquipment(nextEquipmentCandidate, client);
                            }
                            else
                            {
                                state = State.Finished;
                            }
                        }

                        return UpdateResult.Running;
                        
                        case State.WaitForTrainingStart:
                            // Support begins once the client is working out and
                            // supportBeginCooldownTime has elapsed; the walk leads through
                            // WalkToClient, which sees the client training. A pending client is
                            // waited for, and any other state ends the cycle.
                            if (client.state == PersonState.Workout)
                            {
                                if (timeout <= 0)
                                {
                                    WalkToTrainingClient(client);
                                    state = State.WalkToClient;
                                } else
                                {
                                    timeout -= dt;
                                }
                            }
                            else if(client.state != PersonState.WorkoutPending)
                            {
                                Debug.LogWarningFormat("Something wrong, client ({0}) is not in Workout or WorkoutPending state, skipping. State: {1}", client.id, client.state);
                                state = State.Finished;
                            }

                            return UpdateResult.Running;
                            
                        // This state and TrainSupport advance through callbacks from
                        // SupportTrainingClient; updates only end support early when the client
                        // changed or stopped training.
                        case State.RotatingTowardsClientForSupport:
                            if (client.id != trainingPersonId || !client.isTraining)
                            {
                                EndSupport(client);
                                return UpdateResult.Running;
                            }
                                
                            return UpdateResult.Running;

                        case State.TrainSupport:
                            if (client.id != trainingPersonId || !client.isTraining)
                            {
                                EndSupport(client);
                                return UpdateResult.Running;
                            }

                            return UpdateResult.Running;
                            
                        case State.SupportCooldown:
                            if (timeout <= 0)
                            {
                                state = State.Finished;
                            }
                            else
                            {
                                timeout -= dt;
                            }

                            return UpdateResult.Running;

                    case State.Finished:
                        EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                        break;
                }
            }

            // Reached from Finished, with no client in progress, or after a client change. A new
            // client gets a fresh cycle; with none left the task completes.
            if (person.SelectNextTrainingClient())
            {
                client = GetCurrentTrainingClient();
                Reset();
                if (client != null)
                {
                    trainingPersonId = client.id;
                    return UpdateResult.Running;
                }
            }

            return UpdateResult.Complete;
        }

        protected override bool OnChildFinished(bool isCanceled, Task child)
        {
            // A walk cancelled on the way to the equipment ends this client's cycle; every child
            // result is accepted.
            if (state == State.WalkToEquipment && child is TaskGoto)
            {
                var gotoTask = (TaskGoto)child;

                if (isCanceled)
                {
                    Debug.LogFormat($"Failed to work to equipment (maybe it was sold!), resetting! Result: {gotoTask.Result}.");
                    state = State.Finished;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the per-client cycle; timeout and the failure record keep their values.
        /// </summary>
        private void Reset()
        {
            state = State.Initial;
            equipmentCandidateId = EquipmentData.InvalidId;
            exerciseCandidate = null;
            trainingPersonId = PersonData.InvalidId;
        }

        /// <summary>
        /// Returns the client only while the trainer's current client record is InProgress,
        /// otherwise null.
        /// </summary>
        private PersonTrainerClient GetCurrentTrainingClient()
        {
            var currentClient = person.currentTrainingClient;
            return currentClient != null && currentClient.state == TrainerClientType.InProgress ? currentClient.client : null;
        }

        /// <summary>
        /// Other clients follow once, while the trained client has its follow target cleared and
        /// then follows the trainer with the ClientFollow settings.
        /// </summary>
        private void WalkEveryoneToEquipment(Equipment equipmentCandidate, PersonTrainerClient trainingPerson)
        {
            person.SetClientsFollow(true, DataTables.instance.balanceData.Characters.Trainers.ClientFollowOneTime);
            trainingPerson.Follow(PersonData.InvalidId);
            trainingPerson.Follow(person.id, DataTables.instance.balanceData.Characters.Trainers.ClientFollow);

            AddTask(person, new TaskGoto(new EquipmentDestination(equipmentCandidate, -1, -4f), DataTables.instance.balanceData.Characters.Trainers.TrainerMoveToEquipment));
        }

        /// <summary>
        /// Heads for the client's workout equipment when the client is training and has one,
        /// otherwise for the client directly.
        /// </summary>
        private void WalkToTrainingClient(PersonTrainerClient trainingPerson)
        {
            person.SetClientsFollow(true, DataTables.instance.balanceData.Characters.Trainers.ClientFollowOneTime);
            trainingPerson.Follow(PersonData.InvalidId);

            if (trainingPerson.isTraining)
            {
                var equipment = trainingPerson.workoutEquipment;
                if (equipment != null)
                {
                    AddTask(person, new TaskGoto(new EquipmentDestination(equipment), DataTables.instance.balanceData.Characters.Trainers.TrainerMoveToClient));
                    return;
                }
            }
            
            AddTask(person, new TaskGoto(new PersonDestination(trainingPerson, 1.0f), DataTables.instance.balanceData.Characters.Trainers.TrainerMoveToClient));
        }

        /// <summary>
        /// The callbacks capture the client id and act only if the state and trainingPersonId still
        /// match, so a callback arriving after a reset or client change does nothing.
        /// </summary>
        private void SupportTrainingClient(PersonTrainerClient trainingPerson)
        {
            firstFailedToTrainCandidateId = PersonData.InvalidId;
            var currentSupportingClientId = trainingPerson.id;
            // Tier comes from the chosen exercise, else the client's current exercise, else 1.
            // Example: tier 2 with three table entries uses entry 2, while tier 5 falls back to
            // one loop.
            var tier = exerciseCandidate?.tier ?? trainingPerson.workoutExercise?.tier ?? 1;
            var animationLoops = tier >= 0 && tier < DataTables.instance.balanceData.Characters.Trainers.supportAnimationLoops.Count ? DataTables.instance.balanceData.Characters.Trainers.supportAnimationLoops[tier] : 1;
            state = State.RotatingTowardsClientForSupport;
            CharacterLookAtEvent.Send(person, new PersonDestination(trainingPerson, 1.0f), () =>
            {
                if (state == State.RotatingTowardsClientForSupport && currentSupportingClientId == trainingPersonId)
                {
                    state = State.TrainSupport;
                    EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(person, AnimationSocial.Encourage1, animationLoops, false, () =>
                    {
                        if (state == State.TrainSupport && currentSupportingClientId == trainingPersonId)
                        {
                            EndSupport(trainingPerson);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Starts a random cooldown with the lower bound raised to at least Mathf.Epsilon;
        /// SupportCooldown then counts it down to Finished.
        /// </summary>
        private void EndSupport(PersonTrainerClient trainingPerson)
        {
            EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
            timeout = UnityEngine.Random.Range(
                Math.Max(Mathf.Epsilon, DataTables.instance.balanceData.Characters.Trainers.supportCooldownMinTime),
                DataTables.instance.balanceData.Characters.Trainers.supportCooldownMaxTime);
            state = State.SupportCooldown;
        }
    }
}
