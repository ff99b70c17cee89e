/*
 * Manages the demo set of gym persons: it creates visitors without quest data, rebuilds live
 * persons from saved data after a load and brings them to their post-load state. CreateVisitor
 * adds the new visitor's data to the persistent list before it builds the live object, then asks
 * for a save on the same frame. OnLoaded must run before OnPostLoad, because it fills the persons
 * map that OnPostLoad walks. On a failed load it clears that map and reinitialises instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Player.Wallet;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
	public class LogicPersonManagerDemo : LogicPersonManagerBase
	{
		public override PersonVisitor CreateVisitor(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null, List<VisitorQuestObjectiveData> predefined = null)
		{
			int newId = persons.ProposeKey();

			// The quest argument is null here, where the game manager passes a VisitorQuestData,
			// so demo visitors are created without quest data.
			var visitorData = new PersonVisitorData(newId, 100, roomName, null);
			persistentData.PersonsData.Add(visitorData);
			RandomizeAppearance(ref visitorData.appearance, PersonAppearance.ViewType.Talking, true, false);
			visitorData.name = GenerateRandomName(visitorData.appearance.gender, true);
			// The randomised body type is overwritten with the enum default, so every visitor made
			// here ends up with the same body type.
			visitorData.appearance.bodyType = default(PersonAppearance.BodyType);

			PersonVisitor visitor = new PersonVisitor(visitorData);
			Binder.injector.Inject(visitor);
			persons.Add(newId, visitor);

			visitor.OnCreated(presenter, spawnZoneName);
			visitor.OnPostCreate(entranceMode);

			// The new data is already in persistentData.PersonsData, so saving on this frame
			// stores the visitor straight away.
			SaveRequested.Dispatch(SaveType.OnThisFrame);
			return visitor;
		}

		public override void OnLoaded(bool success)
		{
			if (success)
			{
				// Sentenced entries are removed from the saved list before the rebuild, so none of
				// them is turned back into a live person.
				persistentData.PersonsData.RemoveAll(x => x.state == PersonState.Sentenced);
				foreach (var data in persistentData.PersonsData)
				{
					// A person already in the map is kept as it is; skipping it also stops Add
					// from failing on a duplicate key.
					if (persons.ContainsKey(data.id))
					{
						continue;
					}

					if (data.state == PersonState.Workout || data.state == PersonState.WorkoutPending)
					{
						// Set exercise complete on post-load
						data.exerciseEndTime = DateTime.MaxValue;
						data.exerciseTotalTime = float.MaxValue;
					}

					if (data.state == PersonState.ExerciseComplete)
					{
						// Reset animation
						data.state = PersonState.Idle;
					}

					var newPerson = Person.InstantiateFromData(data);
					if (newPerson != null)
					{
						Binder.injector.Inject(newPerson);
						persons.Add(newPerson.id, newPerson);
					}
					else
					{
						Debug.LogError($"Invalid TileCharacterData.type `{data.GetType().Name}` in save data!");
					}
				}

				// Sentenced persons can only be ones that were in the map before this load. Each
				// is recorded once in sentencedPersons and gets no OnLoaded call.
				foreach (var person in persons.Values)
				{
					if (person.state == PersonState.Sentenced)
					{
						if (!sentencedPersons.Contains(person.id))
						{
							sentencedPersons.Add(person.id);
						}
					}
					else
					{
						person.OnLoaded();
					}
				}
			}
			else
			{
				persons.Clear();
				Reinit();
			}
		}

		public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			// Restore equipments state first
			foreach (var person in persons.Values)
			{
				person.OnRestored(presenter);
			}

			// Now update persons
			foreach (var person in persons.Values)
			{
				// Passes a zero span instead of timePassedSinceSave, so demo persons get no
				// catch-up for the time the game was closed.
				person.OnPostLoad(TimeSpan.Zero, loadTimeUTC);
			}
		}

		public override void DeselectCharacterIfSelectedRequest() { }
	}
}
