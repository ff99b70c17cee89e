/*
 * Demo-mode person manager that creates gym visitors and rebuilds live persons from saved records.
 * CreateVisitor adds the new record to persistentData first, then builds the PersonVisitor,
 * registers it in persons, runs OnCreated and OnPostCreate, and asks for a save this frame.
 * OnLoaded drops sentenced records and resets each record's exercise end time before instantiating
 * persons and calling their OnLoaded. A failed load clears persons and calls Reinit instead.
 * OnPostLoad then calls OnRestored and OnPostLoad on every person in two separate passes.
 */
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.Person;
using Data.Quests;
using Logic.Estate;
using Logic.Persons.Events;
using Logic.Persons.Facade.Version;
using Logic.Persons.Tasks;
using Logic.Quests.StateRecord;
using Logic.Serialization;
using System;
using UnityEngine;

namespace Logic.Persons.Facade
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Logic/Persons/Facade/Logic Person Manager Demo")]
    public class LogicPersonManagerDemo : LogicPersonManagerBase
    {
        public override PersonVisitor CreateVisitor(string roomName, Person.EntranceMode entranceMode, string spawnZoneName)
        {
            int id = persons.ProposeKey();
            // The quest-data argument is null, so demo visitors are created without visitor quest
            // data.
            PersonVisitorData data = new PersonVisitorData(id, 100, roomName, null);
            persistentData.personsData.Add(data);

            // Randomize appearance
            RandomizeAppearance(
                    ref data.appearance,
                    PersonAppearance.ViewType.Gym,
                    true,
                    false);

            // Random name
            data.name = GenerateRandomName(data.appearance.gender, true);
            // Set after RandomizeAppearance, so it overrides whatever body type was randomized.
            data.appearance.bodyType = PersonAppearance.BodyType.Fat;

            PersonVisitor person = new PersonVisitor(this, data);
            persons.Add(id, person);
            person.OnCreated(spawnZoneName);

            // Post-create
            person.OnPostCreate(entranceMode);

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return person;
        }

        public override void OnLoaded(bool success)
        {
            if (success)
            {
                persistentData.personsData.RemoveAll(x => x.state == PersonState.Sentenced);
                foreach (var p in persistentData.personsData)
                {
                    // Every loaded record gets DateTime.MaxValue as its exercise end time before
                    // it becomes a live person.
                    p.exerciseEndTime = DateTime.MaxValue.ToUniversalTime();
                    Person person = Person.Instantiate(this, p);
                    if (person != null)
                    {
                        persons.Add(person.id, person);
                    }
                }
                foreach (Person person in persons.Values)
                {
                    person.OnLoaded();
                    // cleanupSentenced is raised when any person in persons is in the Sentenced
                    // state after its own OnLoaded has run.
                    if (person.data.state == PersonState.Sentenced)
                        cleanupSentenced = true;
                }
            }
            else
            {
                persons.Clear();
                Reinit();
            }
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave)
        {
            foreach (Person p in persons.Values)
            {
                p.OnRestored();
            }
            // Traverse the list twice
            // not to mess with new persons (created by generator) 
            foreach (Person p in persons.Values)
            {
                // TimeSpan.Zero is passed instead of timePassedSinceSave, so persons are told that
                // no time passed.
                p.OnPostLoad(TimeSpan.Zero);
            }
        }
    }
}
