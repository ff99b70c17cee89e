/*
 * Runs a person's idle behaviour. It keeps timers for how long the person has idled while selected
 * and while not selected. It keeps a follower near the person it follows. Once the unselected
 * timer reaches a threshold, it picks an interaction, a greeting or a walk at random each frame
 * using per-second chances. Settings and chances are loaded from Person.idleSettings on
 * activation. Each action that starts moves the timer back so the next one waits a set time.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using static GalraLio.MyGym.Data.BalanceData;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
	public class TaskIdle : Task
	{
		#region Internal

		/// <summary>
		/// MAX is not a choice; it sizes the array of chances for a full idle.
		/// </summary>
		enum IdleSelector
		{
			Interaction,
			Greeting,
			Walk,

			MAX
		}

		readonly float[] probabilitiesFullIdle = new float[(int)IdleSelector.MAX];
		/// <summary>
		/// Holds only one entry, at index 0, which is Interaction. A person without full idle can
		/// therefore only start interactions.
		/// </summary>
		readonly float[] probabilitiesSimpleIdle = new float[1];

		#endregion

		protected override bool isInterruptable => true;

		protected override void OnActivated()
		{
			// Settings are read again on every activation, so balance changes apply the next time
			// this task becomes active.
			idleSettings = Person.idleSettings;
			probabilitiesFullIdle[(int)IdleSelector.Interaction] = idleSettings.idleInteractionChancePerSecond;
			probabilitiesFullIdle[(int)IdleSelector.Greeting] = idleSettings.idleGreetingEmoteChancePerSecond;
			probabilitiesFullIdle[(int)IdleSelector.Walk] = idleSettings.idleWalkChancePerSecond;

			probabilitiesSimpleIdle[(int)IdleSelector.Interaction] = idleSettings.idleInteractionChanceInQueuePerSecond;

			timeIdleNoSelect = idleSettings.timeIdleUnselectedInitial;
			timeIdleSelected = idleSettings.timeIdleSelectedInitial;

			Person.idleType = Person.IdleType.Idle;
		}

		protected override void OnDeactivated()
		{
			timeIdleNoSelect = 0.0f;
			timeIdleSelected = 0.0f;
		}

		/// <summary>
		/// Always returns Running, so this task never completes by itself. Both timers go to zero
		/// while the person cannot idle or is following someone, which blocks the random actions.
		/// </summary>
		protected override UpdateResult OnUpdate(float dt)
		{
			var person = this.Person;

			if (person.CanPerformIdleRoutines && person.followingPersonId == PersonData.InvalidId)
			{
				if (person.PersonManager.selectedCharacterId == person.id)
				{
					timeIdleNoSelect = 0.0f;
					timeIdleSelected += dt;
				}
				else
				{
					timeIdleNoSelect += dt;
					timeIdleSelected = 0.0f;
				}
			}
			else
			{
				timeIdleNoSelect = 0.0f;
				timeIdleSelected = 0.0f;
			}

			if (person.idleType == Person.IdleType.Idle)
			{
				// A follower whose target still exists returns right away, so it never does random
				// idle actions. A follower whose target is gone stops following and goes on to the
				// normal idle checks.
				if (person.followingPersonId != PersonData.InvalidId)
				{
					var personToFollow = person.PersonManager.GetPerson(person.followingPersonId);
					if (personToFollow != null)
					{
						if (person.CanSetTask && RoomCoordinates.Distance(personToFollow.position, person.position) >= DataTables.instance.balanceData.Characters.Movement.followDistanceThreshold)
						{
							var movement = person.followMovementSettings ?? DataTables.instance.balanceData.Characters.Movement.IdleDefaultFollow;
							person.idleType = Person.IdleType.IdleWalking;
							// The goal is 0.75 of the threshold distance. The person stops inside
							// the range that starts a new move, so it does not start moving again
							// at once.
							AddTask(person, new TaskGoto(new PersonDestination(personToFollow, DataTables.instance.balanceData.Characters.Movement.followDistanceThreshold * 0.75f), movement, false));

							// When the movement setting's numRetries is 0 or more, following ends
							// as soon as this one move is issued.
							if (movement.numRetries >= 0)
							{
								person.Follow(PersonData.InvalidId, null);
							}
						}
						return UpdateResult.Running;
					}
					else
					{
						person.Follow(PersonData.InvalidId, null);
					}
				}

				if (timeIdleNoSelect >= idleSettings.timeIdleUnselectedToDoSomething)
				{
					// The chances are per second, and dt is passed in to scale them to this frame.
					// The default case covers any other result, where nothing happens and the roll
					// is tried again next frame.
					IdleSelector selected = (IdleSelector)(person.CanPerformFullIdle
						? MathHelpers.RandomSelector.SelectFromArray(probabilitiesFullIdle, dt)
						: MathHelpers.RandomSelector.SelectFromArray(probabilitiesSimpleIdle, dt));

					switch (selected)
					{
						case IdleSelector.Interaction: DoInteraction(); break;
						case IdleSelector.Greeting: DoGreeting(person); break;
						case IdleSelector.Walk: DoWalk(person); break;
						default: break;
					}
				}
				else if (timeIdleSelected >= idleSettings.timeIdleSelectedToDoSomething)
				{
				}
			}

			return UpdateResult.Running;
		}

		#region Internal

		void DoInteraction()
		{
			var personManager = Person.PersonManager;
			var persons = personManager.persons;

			// A candidate must be another person in plain Idle who is either queuing or able to
			// take a task, and for whom TaskInteraction allows an interaction with this person.
			var validCandidates = persons.Values.Where(p => p != Person && p.idleType == Person.IdleType.Idle && (p.state == PersonState.InQueue || p.CanSetTask) && TaskInteraction.IsInteractionPossible(Person, p));
			var candidatesArray = validCandidates.ToArray();
			int len = candidatesArray.Length;
			if (len > 0)
			{
				// Random.Range with int bounds leaves out the upper bound, so any index from 0 to
				// len - 1 can be picked.
				var selectedPerson = len == 1 ? candidatesArray.First() : candidatesArray.ElementAt(UnityEngine.Random.Range(0, len));
				AddTask(Person,
					new TaskInteraction(
						selectedPerson,
						AnimationSocial.DefaultSocialAnimation, // Randomized inside
						UnityEngine.Random.Range(Math.Max(Mathf.Epsilon, idleSettings.idleInteractionMinTime), idleSettings.idleInteractionMaxTime)));

				// With a threshold of 10 and a next-action time of 3, the timer is set to 7 and
				// the next action comes 3 idle seconds later. When no candidate is found the timer
				// is left as it is, so a new roll happens on the next frame.
				timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
			}
		}

		void DoGreeting(Person person)
		{
			StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(
				person,
				AnimationSocial.Greet,
				1,
				true, // Looping
				null);

			timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
		}

		void DoWalk(Person person)
		{
			person.idleType = Person.IdleType.IdleWalking;
			var zoneName = person.idleZoneName;
			AddTask(person,
				new TaskGoto(
					new ZoneDestination(zoneName == string.Empty ? RoomZone.wholeRoom : zoneName),
					DataTables.instance.balanceData.Characters.Movement.IdleMove));

			timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
		}

		float timeIdleNoSelect;
		float timeIdleSelected;
		CharactersBalance.IdleSettingsBalance idleSettings;
		#endregion
	}
}
