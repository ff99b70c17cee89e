/*
 * Runs a social emote between the task's person and another person, who is identified only by id
 * and looked up again at each step. A person who cannot perform full idle must already be close
 * enough, and the emote starts at once. Otherwise the person first walks to the other, and the
 * emote starts from the move callback. Each update rechecks both persons and counts the emote time
 * down, and Cleanup returns whichever of them is still marked as interacting to plain idle.
 */
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Rooms;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Tasks {
	public class TaskInteraction : Task {
		public TaskInteraction(Person otherPerson, AnimationSocial emote, float emoteTime) {
			this.otherPersonId = otherPerson.id;
			this.emote = emote;
			this.emoteTime = TimeSpan.FromSeconds(emoteTime);
		}

		protected override bool isInterruptable { get { return true; } }

		/// <summary>
		/// All conditions must hold: both persons are Idle or InQueue and in the same state, and
		/// neither is the selected character. An idle partner must be able to take a task, and both
		/// must share a room. Finally, either the person can walk over, or the two are already
		/// within interactionCloseEnoughDistance.
		/// </summary>
		public static bool IsInteractionPossible(Person person, Person otherPerson) {
			int selectedCharacterId = person.PersonManager.selectedCharacterId;
			var state = person.state;
			var otherState = otherPerson.state;
			return (state == PersonState.Idle || state == PersonState.InQueue)
				&& (person.id != selectedCharacterId)
				&& (otherState == PersonState.Idle || otherState == PersonState.InQueue)
				&& (otherPerson.id != selectedCharacterId)
				&& (state == otherState)
				&& (otherState != PersonState.Idle || otherPerson.CanSetTask)
				&& (person.roomName == otherPerson.roomName)
				&& (person.CanPerformFullIdle || IsCloseEnough(person, otherPerson));
		}

		public static bool IsCloseEnough(Person person, Person otherPerson) {
			return RoomCoordinates.Distance(person.position, otherPerson.position) <= DataTables.instance.balanceData.Characters.Movement.interactionCloseEnoughDistance;
		}

		protected override bool OnStart() {
			Person otherPerson;
			if (otherPersonId != PersonData.InvalidId
				&& (otherPerson = Person.PersonManager.GetPerson(otherPersonId)) != null) {
				// we need to wait and forward character
				if (!Person.CanPerformFullIdle) {
					if (TryBeginInteraction(otherPerson)) {
						Person.idleType = Person.IdleType.IdleInteraction;
						return true;
					}
				} else {
					// Only the walker is marked at first. The partner is claimed in
					// TryBeginInteraction on arrival, which requires the partner still to be plain
					// Idle.
					if (IsInteractionPossible(Person, otherPerson) && Person.idleType == Person.IdleType.Idle && otherPerson.idleType == Person.IdleType.Idle) {
						Person.idleType = Person.IdleType.IdleInteraction;
						walking = true;
						EventSystem.StaticEvent<MoveCharacterEvent.Delegate, Person, Destination, IMovementSettingsInfo, Action<int, MovementResult>>.Send(Person,
							new PersonDestination(otherPerson),
							DataTables.instance.balanceData.Characters.Movement.IdleInteractionMove,
							OnMoveComplete);
						return true;
					}
				}
			}

			// Clearing the id makes later Cleanup calls skip the partner.
			otherPersonId = PersonData.InvalidId;
			Person.idleType = Person.IdleType.Idle;
			return false;
		}

		protected override void OnDeactivated() {
			Cleanup(otherPersonId != PersonData.InvalidId ? Person.PersonManager.GetPerson(otherPersonId) : null);
		}

		protected override void OnAborted() {
			Cleanup(otherPersonId != PersonData.InvalidId ? Person.PersonManager.GetPerson(otherPersonId) : null);
		}

		protected override UpdateResult OnUpdate(float dt) {
			// Nothing is checked while walking; the move callback decides whether the interaction
			// starts.
			if (!walking) {
				Person otherPerson;
				if (otherPersonId == PersonData.InvalidId || (otherPerson = Person.PersonManager.GetPerson(otherPersonId)) == null) {
					Cleanup(null);
					return UpdateResult.Canceled;
				}

				if (!IsInteractionPossible(Person, otherPerson)
					|| Person.idleType != Person.IdleType.IdleInteraction
					|| otherPerson.idleType != Person.IdleType.IdleInteraction
					|| !IsCloseEnough(Person, otherPerson)) {
					
					Cleanup(otherPerson);
					return UpdateResult.Canceled;
				}

				// Example: with emoteTime 3 s and dt 0.5 s, the sixth update brings it to zero and
				// completes the task.
				emoteTime -= TimeSpan.FromSeconds(dt);
				if (emoteTime <= TimeSpan.Zero) {
					Cleanup(otherPerson);
					return UpdateResult.Complete;
				}
			}
			return UpdateResult.Running;
		}

		protected override bool OnChildFinished(bool isCanceled, Task child) {
			// A canceled child cancels the whole interaction instead of resuming it.
			return !isCanceled;
		}

		bool TryBeginInteraction(Person otherPerson) {
			// Marks the partner and sends look-at and emote events to both persons, so after
			// success both idle types are IdleInteraction.
			if (IsInteractionPossible(Person, otherPerson) && otherPerson.idleType == Person.IdleType.Idle && IsCloseEnough(Person, otherPerson)) {
				otherPerson.idleType = Person.IdleType.IdleInteraction;
				EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(Person, new PersonDestination(otherPerson), null);
				EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(otherPerson, new PersonDestination(Person), null);
				EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(Person, emote, -1, false, null);
				EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(otherPerson, emote, -1, false, null);
				return true;
			} else {
				return false;
			}
		}

		void OnMoveComplete(int personId, MovementResult result) {
			walking = false;
			if (result == MovementResult.Complete) {
				Person otherPerson;
				if (otherPersonId != PersonData.InvalidId && (otherPerson = Person.PersonManager.GetPerson(otherPersonId)) != null
					&& TryBeginInteraction(otherPerson)) {
					return;
				}
			}
			// When the task is active, Abort on this leaf first deactivates it, which runs Cleanup
			// through OnDeactivated. It then sets the aborted flag, so the next Update reports
			// Canceled, and calls OnAborted, whose Cleanup finds no partner id left.
			Abort();
		}

		void Cleanup(Person otherPerson) {
			if (otherPerson != null) {
				// Idle and inQueue, but at this point there can not be inQueue people yet
				if ((otherPerson.state == PersonState.Idle || otherPerson.state == PersonState.InQueue) && otherPerson.idleType == Person.IdleType.IdleInteraction) {
					EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(otherPerson);
					otherPerson.idleType = Person.IdleType.Idle;
				}
			}

			// Idle and inQueue, but at this point there can not be inQueue people yet
			if ((Person.state == PersonState.Idle || Person.state == PersonState.InQueue) && Person.idleType == Person.IdleType.IdleInteraction) {
				EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(Person);
				Person.idleType = Person.IdleType.Idle;
			}

			otherPersonId = PersonData.InvalidId;
		}

		int otherPersonId;
		TimeSpan emoteTime;
		readonly AnimationSocial emote;
		bool walking;
	}
}
