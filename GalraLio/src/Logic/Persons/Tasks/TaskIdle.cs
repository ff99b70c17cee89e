/*
 * Idle behaviour task for a person. Each update it adds up how long the person has stood idle or
 * queued, counted separately for when the player has them selected and when not. Once the
 * unselected time reaches a threshold, it rolls per-frame chances to interact with another idle
 * person, play a greeting emote or walk within the idle zone. Interactions and walks are added as
 * child tasks, while the greeting is sent as an event. After any action the timer is rewound, so
 * the next action comes after a shorter delay.
 */
using System;
using System.Linq;
using Core.EventSystem;
using Data.Person;
using Data.Person.Info;
using Data.Room;
using Logic.Persons.Events;
using MathHelpers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Logic.Persons.Tasks
{
	public class TaskIdle : Task
	{
		float timeIdleNoSelect;
		float timeIdleSelected;
		
		/// <summary>
		/// An empty string means the walk may go anywhere in the room.
		/// </summary>
		readonly string idleZoneName;
		readonly Data.BalanceData.CharactersBalance.IdleSettingsBalance idleSettings;

		public TaskIdle(Person person, string idleZoneName) : base(person)
		{
			this.idleZoneName = idleZoneName;
			idleSettings = person.idleSettings;
		}

		protected override bool isInterruptable => true;

		protected override void OnActivated()
		{
			// Timers start from their own configured initial values rather than zero, so the delay
			// before the first action is tuned separately.
			timeIdleNoSelect = idleSettings.timeIdleUnselectedInitial;
			timeIdleSelected = idleSettings.timeIdleSelectedInitial;
			person.idleType = Person.IdleType.Idle;
		}

		protected override void OnDeactivated()
		{
			timeIdleNoSelect = 0;
			timeIdleSelected = 0;
		}

		protected override UpdateResult OnUpdate(float dt)
		{
			var state = person.state;
			// Only idle or queued time counts, and any other state resets both timers, so an
			// action needs unbroken idle time.
			if (state == PersonState.Idle || state == PersonState.InQueue)
			{
				if (person.personManager.selectedCharacterId == person.id)
				{
					timeIdleNoSelect = 0;
					timeIdleSelected += dt;
				}
				else
				{
					timeIdleNoSelect += dt;
					timeIdleSelected = 0;
				}
			}
			else
			{
				timeIdleNoSelect = 0;
				timeIdleSelected = 0;
			}

			if (person.idleType == Person.IdleType.Idle)
			{
				if (timeIdleNoSelect >= idleSettings.timeIdleUnselectedToDoSomething)
				{
					// Per-second chances are multiplied by dt to give this frame's chance, and a
					// queued person is offered only the interaction chance.
					var action = person.state == PersonState.InQueue ?
						RandomSelector.SelectFrom(
							idleSettings.idleInteractionChanceInQueuePerSecond * dt) :
						RandomSelector.SelectFrom(
							idleSettings.idleInteractionChancePerSecond * dt,
							idleSettings.idleGreetingEmoteChancePerSecond * dt,
							idleSettings.idleWalkChancePerSecond * dt);
					
					switch (action)
					{
						case 0: // interact with someone
							var otherPeople = person.personManager.persons.Values.Where(
								p => !ReferenceEquals(p, person) && (p.idleType == Person.IdleType.Idle) &&
									(p.state == PersonState.InQueue || p.canSetTask) &&
									TaskInteraction.IsInteractionPossible(person, p)).ToArray();
							var nPeople = otherPeople.Length;
							if (nPeople > 0)
							{
								// Unity's integer Random.Range excludes its upper bound, so every
								// picked index is valid.
								var nextPerson =
									nPeople == 1 ?
										otherPeople.First() :
										otherPeople.ElementAt(Random.Range(0, otherPeople.Length));
								AddTask(new TaskInteraction(person, nextPerson, AnimationSocial.Dialog_Random,
									Random.Range(Math.Max(Mathf.Epsilon, idleSettings.idleInteractionMinEmoteTime),
										idleSettings.idleInteractionMaxEmoteTime)));
								// The timer is rewound rather than zeroed: with thresholds 10 and
								// 3 it becomes 7, so the next action can come after 3 more
								// seconds. With no partner the timer is left as is, so the roll
								// repeats on the next frame.
								timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething -
									idleSettings.timeIdleUnselectedToDoNextAction;
							}
							break;
						
						case 1: // greeting
							StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>
								.Send(person, AnimationSocial.Greeting, 1, true, null);
							
							timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething -
								idleSettings.timeIdleUnselectedToDoNextAction;
							break;
						
						case 2: // walk somewhere
							person.idleType = Person.IdleType.IdleWalking;
							AddTask(new TaskGoto(person, new CharacterDestination(
								idleZoneName != string.Empty ? idleZoneName : CharacterDestination.wholeRoom),
								Data.DataTables.instance.balanceData.Characters.Movement.idleMove, false));
							timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething -
								idleSettings.timeIdleUnselectedToDoNextAction;
							break;
					}
				}
				else if (timeIdleSelected >= idleSettings.timeIdleSelectedToDoSomething)
				{
				}
			}
			
			return UpdateResult.Running;
		}
	}
}
