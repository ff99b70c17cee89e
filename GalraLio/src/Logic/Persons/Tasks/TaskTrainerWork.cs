namespace Logic.Persons.Tasks
{
	using System;
	using Data;
	using Data.DataTables;
	using Data.Estate;
	using Data.Exercises;
	using Data.Person;
	using Data.Person.Info;
	using Data.Rooms;
	using Logic.Estate;
	using Logic.Person;
	using Logic.Persons.Events;
	using Logic.Traits;
	using Logic.Trainers;
	using Core.EventSystem;
	using Data.Person.Traits;
	using Data.Room;
	using Logic.Equipments;
	using UnityEngine;
	using Utilities.Language;

	/// <summary>
	/// Task of a trainer working with his current training client.
	/// 
	/// The trainer walks to the client and talks with him. The trainer then selects equipment and an exercise for the client
	/// and walks there together with him. The client starts using the equipment while the trainer supports him.
	/// When the training ends, the trainer selects the next training client or completes the task.
	/// </summary>
	public class TaskTrainerWork : Task
	{
		private enum State
		{
			/// <summary>
			/// The task initial state.
			/// </summary>
			Initial,
			/// <summary>
			/// The trainer walks to the client.
			/// </summary>
			WalkToClient,
			/// <summary>
			/// The trainer and the client talk. Afterwards equipment and an exercise are selected for the client
			/// and both go to state <see cref="WalkToEquipment"/>.
			/// </summary>
			Conversation,
			/// <summary>
			/// Both client and trainer walk to the selected equipment.
			/// </summary>
			WalkToEquipment,
			/// <summary>
			/// The client has reached the equipment and the trainer walks close to the client.
			/// </summary>
			WalkToClientNearEquipment,
			/// <summary>
			/// The trainer looks at the client and the client tries to start using the equipment.
			/// If this fails, other equipment is selected and both go back to state <see cref="WalkToEquipment"/>.
			/// </summary>
			StartTraining,
			/// <summary>
			/// The client is using the equipment; stays here until the support emote's completion
			/// callback moves the task to Finished.
			/// </summary>
			TrainSupport,
			/// <summary>
			/// This state means that training have ended.
			/// </summary>
			Finished,
		}

		private Data.Room.EquipmentPlacement equipmentPlacement;
		private State state = State.Initial;
		private int equipmentCandidateId = EquipmentData.InvalidId;
		private Data.Exercise exerciseCandidate = null;

		private int trainingPersonId = PersonData.InvalidId;

		public TaskTrainerWork(PersonTrainer person) :
			base(person)
		{
		}

		protected PersonTrainer person
		{
			get
			{
				return (PersonTrainer)base.person;
			}
		}

		private PersonTrainerClient trainingClient
		{
			get 
			{
				if (person.currentTrainingClient != null && person.currentTrainingClient.state == TrainerClientType.InProgress)
				{
					return person.currentTrainingClient.client;
				}
				return null;
			}
		}

		/// <summary>
		/// The task may only be interrupted while no training client is in progress.
		/// </summary>
		protected override bool isInterruptable { get { return !(person.currentTrainingClient != null && person.currentTrainingClient.state == TrainerClientType.InProgress); } }

		protected override UpdateResult OnUpdate(float dt)
		{
			var trainingClient = this.trainingClient;
			// The first client seen is remembered; if the trainer's current client later differs,
			// the progress for the old client is dropped and the code falls through to choosing
			// the next client.
			if (trainingClient != null)
			{
				if (trainingPersonId == PersonData.InvalidId)
				{
					trainingPersonId = trainingClient.id;
				}
				else if (trainingPersonId != trainingClient.id)
				{
					Reset();
					trainingClient = null;
				}
			}

			if (trainingClient != null)
			{
				switch (state)
				{
					case State.Initial:
						WalkToTrainingPerson(trainingClient);
						state = State.WalkToClient;
						return UpdateResult.Running;
					case State.WalkToClient:
						// The conversation lasts 5 units per TaskInteraction; it is added as a
						// subtask, so this state only moves on when that subtask is done.
						AddTask(new TaskInteraction(person, trainingClient, AnimationSocial.Dialog_Random, 5));
						state = State.Conversation;
						return UpdateResult.Running;
					case State.Conversation:
						{
							var candidate = trainingClient.SelectTrainingEquipmentCandidateAndExercise(out exerciseCandidate);

							// The id check keeps the selection from being acted on if the current
							// client no longer matches the one this task started with.
							if (candidate != null && trainingPersonId == trainingClient.id)
							{
								equipmentCandidateId = candidate.id;
								equipmentPlacement = candidate.placement;
								WalkBothToEquipment(candidate, trainingClient);
								state = State.WalkToEquipment;
								return UpdateResult.Running;
							}
						}
						break;
					case State.WalkToEquipment:
						{
							// The client still has a goto, so the trainer keeps following; the
							// walk is queued again each update until the client arrives.
							var trainingPersonGoto = trainingClient.FindTask<TaskGoto>(true);
							if (trainingPersonGoto == null)
							{
								// Within 1.5 room units the trainer is already close enough to
								// skip the extra walk and look at the client straight away.
								if (RoomCoordinates.Distance(trainingClient.position, person.position) <= 1.5f)
								{
									StaticEvent<CharacterLookAtEvent.Delegate, Person, Data.Room.CharacterDestination, Action>.Send(person, new CharacterDestination(trainingClient), null);
									state = State.StartTraining;
								}
								else
								{
									WalkToTrainingPerson(trainingClient);
									state = State.WalkToClientNearEquipment;
								}
							}
							else
							{
								WalkToTrainingPerson(trainingClient);
							}

							return UpdateResult.Running;
						}
					case State.WalkToClientNearEquipment:
						{
							StaticEvent<CharacterLookAtEvent.Delegate, Person, Data.Room.CharacterDestination, Action>.Send(person, new CharacterDestination(trainingClient), null);
							state = State.StartTraining;
						}
						return UpdateResult.Running;
					case State.StartTraining:
						{
							Equipment eqipment;
							if (person.personManager.gameCore.equipmentManager.equipment.TryGetValue(equipmentCandidateId, out eqipment))
							{
								// A placement change means the equipment was moved after it was
								// chosen, so the client does not use it and a new candidate is
								// selected instead.
								if (equipmentPlacement == eqipment.placement)
								{
									if (trainingClient.TryToUseEquipment(eqipment, exerciseCandidate))
									{
                                        // The callback runs later, when the emote ends; the state
                                        // is set to TrainSupport right after sending, so Finished
                                        // only follows once the emote completes.
                                        StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(person, AnimationSocial.Support, 3, false, () => 
										{
											state = State.Finished;
										});
										state = State.TrainSupport;
										return UpdateResult.Running;
									}
									// Reached only when the client failed to use the equipment; a
									// null result falls through to selecting the next client.
									eqipment = trainingClient.SelectTrainingEquipmentCandidateAndExercise(out exerciseCandidate);
								}
							}
							else
							{
								eqipment = trainingClient.SelectTrainingEquipmentCandidateAndExercise(out exerciseCandidate);
							}

							if (eqipment != null)
							{
								equipmentPlacement = eqipment.placement;
								equipmentCandidateId = eqipment.id;
								WalkBothToEquipment(eqipment, trainingClient);
								state = State.WalkToEquipment;
								return UpdateResult.Running;
							}
						}
						break;
					case State.TrainSupport:
						return UpdateResult.Running;
					case State.Finished:
						break;
				}
			}

			// Reached when there is no client in progress, the client changed, or a step found
			// nothing to do; the task only completes when no further client can be selected.
			if (person.SelectNextTrainingClient())
			{
				Reset();
				// The id is taken right away so the next update does not treat the new client as a
				// change.
				trainingPersonId = this.trainingClient.id;
				return UpdateResult.Running;
			}
			else 
			{
				return UpdateResult.Complete;
			}
		}

		/// <summary>
		/// The equipment placement and the training person id are left as they are; callers set the
		/// id themselves.
		/// </summary>
		private void Reset()
		{
			state = State.Initial;
			equipmentCandidateId = EquipmentData.InvalidId;
			exerciseCandidate = null;
		}

		private void WalkBothToEquipment(Equipment equipmentCandidate, PersonTrainerClient trainingPerson)
		{
			var goTogether = new TaskDelegate(trainingPerson, new TaskDelegate.Actions
				{
					onUpdate = (Task task, float dt) =>
					{
						// The client's walk stays running while the trainer is still on the way;
						// once the state leaves these two, the delegate completes and the client
						// is released.
						if (state == State.WalkToEquipment || state == State.WalkToClientNearEquipment)
							return UpdateResult.Running;
						return UpdateResult.Complete;
					}
				}
			);
			trainingPerson.AddTask(goTogether);
			goTogether.AddTask(new TaskGoto(trainingPerson, new CharacterDestination(equipmentCandidate), DataTables.instance.balanceData.Characters.Movement.trainerClientMove));
			AddTask(new TaskGoto(person, new CharacterDestination(trainingPerson), DataTables.instance.balanceData.Characters.Movement.trainerMove));
		}

		private void WalkToTrainingPerson(PersonTrainerClient trainingPerson)
		{
			AddTask(new TaskGoto(person, new Data.Room.CharacterDestination(trainingPerson), DataTables.instance.balanceData.Characters.Movement.trainerMove));
		}
	}
}
