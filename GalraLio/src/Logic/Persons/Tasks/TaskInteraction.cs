/*
 * Runs a social interaction between a person and a partner, looking the partner up by id on each
 * use so that a removed partner ends the task. A queued person begins at once if close enough;
 * otherwise the person first walks to the partner through a move event and begins on arrival.
 * While it runs, both are marked as interacting, face each other and play a dialog emote until a
 * random duration runs out or the pair stops qualifying. Cleanup then stops and unmarks whoever is
 * still idle or queued.
 */
using System;
using Core.EventSystem;
using Data.Person;
using Data.Room;
using Logic.Persons.Events;

namespace Logic.Persons.Tasks
{
	public class TaskInteraction : Task
	{
		int otherPersonId;
		TimeSpan emoteTime;
		bool walking = false;
		
		public TaskInteraction(Person person, Person otherPerson, AnimationSocial emote, float emoteTime) : base(person)
		{
			otherPersonId = otherPerson.id;
			this.emoteTime = TimeSpan.FromSeconds(emoteTime);
		}

		protected override bool isInterruptable => true;

		/// <summary>
		/// Both must be idle or both queued, neither may be selected by the player, and they must
		/// share a room. A queued pair must also already be within distance 3, because the queued
		/// path in OnStart never walks.
		/// </summary>
		public static bool IsInteractionPossible(Person person, Person otherPerson)
		{
			var selectedCharacterId = person.personManager.selectedCharacterId;
			var state = person.state;
			var otherState = otherPerson.state;
			return
				((state == PersonState.Idle || state == PersonState.InQueue) &&
					person.id != selectedCharacterId &&
					(otherState == PersonState.Idle || otherState == PersonState.InQueue) &&
					otherPerson.id != selectedCharacterId && state == otherState &&
					person.roomName == otherPerson.roomName &&
					(state != PersonState.InQueue || IsCloseEnough(person, otherPerson)));
		}

		public static bool IsCloseEnough(Person person, Person otherPerson)
		{
			return RoomCoordinates.Distance(person.position, otherPerson.position) <= 3;
		}
		
		protected override bool OnStart()
		{
			if (otherPersonId != PersonData.InvalidId)
			{
				Person otherPerson;
				if ((otherPerson = person.personManager.GetPerson(otherPersonId)) != null)
				{
					if (person.state == PersonState.InQueue)
					{
						if (TryBeginInteraction(otherPerson))
						{
							person.idleType = Person.IdleType.IdleInteraction;
							return true;
						}
					}
					else if (IsInteractionPossible(person, otherPerson) &&
						person.idleType == Person.IdleType.Idle && otherPerson.idleType == Person.IdleType.Idle)
					{
						// Only this person is marked now; the partner is marked in
						// TryBeginInteraction after arrival, and the walking flag keeps OnUpdate
						// from checking distance in the meantime.
						person.idleType = Person.IdleType.IdleInteraction;
						walking = true;
						var destination =
							new CharacterDestination(otherPerson);
						var moveSettings = Data.DataTables.instance.balanceData.Characters.Movement.idleInteractionMove;
						StaticEvent<MoveCharacterEvent.Delegate, Person, CharacterDestination,
							IMovementSettingsInfo, Action<int, MovementResult>>.Send(
							person, destination, moveSettings, OnMoveComplete);
						return true;
					}
				}
			}
			
			// Clearing the id means a later deactivation finds no partner to reset.
			otherPersonId = PersonData.InvalidId;
			person.idleType = Person.IdleType.Idle;
			return false;
		}

		protected override void OnDeactivated()
		{
			var otherPerson = otherPersonId == PersonData.InvalidId ? null : person.personManager.GetPerson(otherPersonId);
			Cleanup(otherPerson);
		}
		
		protected override void OnAborted()
		{
			var otherPerson = otherPersonId == PersonData.InvalidId ? null : person.personManager.GetPerson(otherPersonId);
			Cleanup(otherPerson);
		}

		protected override UpdateResult OnUpdate(float dt)
		{
			if (!walking)
			{
				Person otherPerson;
				if (otherPersonId != PersonData.InvalidId &&
					(otherPerson = person.personManager.GetPerson(otherPersonId)) != null)
				{
					if (!IsInteractionPossible(person, otherPerson) ||
						person.idleType != Person.IdleType.IdleInteraction ||
						otherPerson.idleType != Person.IdleType.IdleInteraction ||
						!IsCloseEnough(person, otherPerson))
					{
						Cleanup(otherPerson);
						return UpdateResult.Canceled;
					}
					// For example, a 2.5 s emote with dt 0.5 completes on the fifth update after
					// walking ends.
					emoteTime -= TimeSpan.FromSeconds(dt);
					if (emoteTime <= TimeSpan.Zero)
					{
						Cleanup(otherPerson);
						return UpdateResult.Complete;
					}
				}
				else
				{
					Cleanup(null);
					return UpdateResult.Canceled;
				}
			}
			return UpdateResult.Running;
		}

		protected override bool OnChildCanceled()
		{
			return false;
		}

		/// <summary>
		/// The partner must still be unmarked Idle and close by. On success it is marked, and
		/// events make both face each other and play the dialog emote.
		/// </summary>
		bool TryBeginInteraction(Person otherPerson)
		{
			if (IsInteractionPossible(person, otherPerson) && otherPerson.idleType == Person.IdleType.Idle &&
				IsCloseEnough(person, otherPerson))
			{
				otherPerson.idleType = Person.IdleType.IdleInteraction;
				StaticEvent<CharacterLookAtEvent.Delegate, Person, CharacterDestination, Action>.Send(person,
					new CharacterDestination(otherPerson), null);
				StaticEvent<CharacterLookAtEvent.Delegate, Person, CharacterDestination, Action>.Send(otherPerson,
					new CharacterDestination(person), null);
				StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(person,
					AnimationSocial.Dialog_Random, -1, false, null);
				StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(otherPerson,
					AnimationSocial.Dialog_Random, -1, false, null);
				return true;
			}

			return false;
		}

		void OnMoveComplete(int personId, MovementResult result)
		{
			// The flag is cleared first so OnUpdate resumes its checks. A failed move, or a
			// partner that can no longer begin, ends the task through Abort.
			walking = false;
			if (result == MovementResult.Complete)
			{
				Person otherPerson;
				if (otherPersonId != PersonData.InvalidId &&
					(otherPerson = person.personManager.GetPerson(otherPersonId)) != null)
				{
					if (TryBeginInteraction(otherPerson))
						return;
				}
			}
			
			Abort();
		}

		/// <summary>
		/// Only persons who are still idle or queued and marked as interacting are stopped and
		/// reset, so anyone whose state has changed is left alone. Clearing the id keeps later
		/// calls from touching the partner again.
		/// </summary>
		void Cleanup(Person otherPerson)
		{
			if (otherPerson != null)
			{
				if (otherPerson.state == PersonState.Idle || otherPerson.state == PersonState.InQueue)
					if (otherPerson.idleType == Person.IdleType.IdleInteraction)
					{
						StaticEvent<StopCharacterEvent.Delegate, Person>.Send(otherPerson);
						otherPerson.idleType = Person.IdleType.Idle;
					}
			}
			if (person.state == PersonState.Idle || person.state == PersonState.InQueue)
				if (person.idleType == Person.IdleType.IdleInteraction)
				{
					StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
					person.idleType = Person.IdleType.Idle;
				}
			otherPersonId = PersonData.InvalidId;
		}
	}
}
