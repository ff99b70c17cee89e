/*
 * Game-mode person manager that creates visitors with their own quest data, restores persons from
 * save data, and tracks which character is selected. selectedCharacterId_ holds the selection,
 * with PersonData.InvalidId meaning none. It changes only in SelectCharacterRequest, the private
 * DeselectCharacterIfSelectedRequest and Reinit; the first two call the person's OnSelected or
 * OnDeselected and send SetSelectionEvent. Awake subscribes to equipment-selection and
 * room-deactivation static events, and OnDestroy removes the same handlers. Kick, quest-claim and
 * skip-exercise requests look the person up by id and do nothing, or return false, when the id is
 * unknown.
 */
using Core;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.Person;
using Data.Quests;
using Data.Quests.Visitor;
using Data.Room;
using Logic.Estate;
using Logic.Estate.Events;
using Logic.Persons.Events;
using Logic.Persons.Facade.Version;
using Logic.Persons.Tasks;
using Logic.Quests.StateRecord;
using Logic.Rooms.Events;
using Logic.Serialization;
using System;
using UnityEngine;

namespace Logic.Persons.Facade
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Logic/Persons/Facade/Logic Person Manager Game")]
    public class LogicPersonManagerGame : LogicPersonManagerBase
    {
        /// <summary>
        /// Id of the selected character, or PersonData.InvalidId when nothing is selected. Reinit
        /// resets it.
        /// </summary>
        private int selectedCharacterId_ = PersonData.InvalidId;
        /// <summary>
        /// Cleared by SetCharactersSelectionMode(false). While it is false, SelectCharacterRequest
        /// returns false for every id, including a deselect.
        /// </summary>
        private bool characterSelectionEnabled = true;

        public override bool hasSelection
        {
            get
            {
                return selectedCharacterId_ != PersonData.InvalidId;
            }
        }
        public override int selectedCharacterId
        {
            get
            {
                return selectedCharacterId_;
            }
        }

        /// <summary>
        /// Bound by name to a bridge event. The reported position and heading are copied into the
        /// person's data, and ids with no person are ignored.
        /// </summary>
        [BridgeBinder.BindBridgeEvent("onCharacterPositionUpdated")]
        private void OnCharacterPositionUpdated(int id, RoomCoordinates position, float heading)
        {
            Person person = GetPerson(id);
            if (person != null)
            {
                if (person.data.position != position || person.data.heading != heading)
                {
                    person.data.position = position;
                    person.data.heading = heading;
                }
            }
        } 

        /// <summary>
        /// The handlers added here must be removed in OnDestroy, or the static events keep
        /// delegates that point at this destroyed component.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += OnEquipmentSelectionEvent;
            StaticEvent<RoomDeactivatedEvent.Delegate, string>.Event += OnRoomDeactivatedEvent;
        }
        protected void OnDestroy()
        {
            base.OnDestroy();
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= OnEquipmentSelectionEvent;
            StaticEvent<RoomDeactivatedEvent.Delegate, string>.Event -= OnRoomDeactivatedEvent;
        }

        public override PersonVisitor CreateVisitor(string roomName, Person.EntranceMode entranceMode, string spawnZoneName)
        {
            int id = persons.ProposeKey();
            // Each game visitor gets a VisitorQuestData keyed by the same id as the person.
            VisitorQuestData qD = new VisitorQuestData(id);
            PersonVisitorData data = new PersonVisitorData(id, 100, roomName, qD);
            persistentData.personsData.Add(data);

            // Randomize appearance
            RandomizeAppearance(
                    ref data.appearance,
                    PersonAppearance.ViewType.Gym,
                    true,
                    false);

            // Random name
            data.name = GenerateRandomName(data.appearance.gender, true);
            // Set after RandomizeAppearance, so it overrides the randomized body type.
            data.appearance.bodyType = PersonAppearance.BodyType.Fat;

            PersonVisitor person = new PersonVisitor(this, data);
            persons.Add(id, person);
            person.OnCreated(spawnZoneName);

            // Post-create
            person.OnPostCreate(entranceMode);

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return person;
        }

        /// <summary>
        /// Selecting occupied equipment selects its occupant, and unselecting it deselects that
        /// occupant if the occupant is the current selection. Selecting free, usable equipment
        /// sends the selected character there with a TaskGoto, but only if that character is
        /// controllable and can take a task; with no selection nothing happens.
        /// </summary>
        private void OnEquipmentSelectionEvent(Equipment equipment, bool selected)
        {
            if (equipment != null)
            {
                if (equipment.isOccupied)
                {
                    if (selected && equipment.data.occupantCharacterId != selectedCharacterId_)
                    {
                        SelectCharacterRequest(equipment.data.occupantCharacterId);
                    }
                    else if (!selected && equipment.data.occupantCharacterId == selectedCharacterId_)
                    {
                        DeselectCharacterIfSelectedRequest(equipment.data.occupantCharacterId);
                    }
                }
                else if (selected && equipment.isUsable)
                {
                    Person person;
                    if (selectedCharacterId_ != PersonData.InvalidId && persons.TryGetValue(selectedCharacterId_, out person)
                        && person.isControllable && person.canSetTask)
                    {
                        person.SetTask(new TaskGoto(person,
                            new CharacterDestination(equipment, -1),
                            Data.DataTables.instance.balanceData.Characters.Movement.moveToEquipment,
                            false));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the selection ends up as requested, which includes re-requesting the
        /// current id. Returns false when selection is disabled, equipment is in edit mode, the id
        /// is unknown, or the person refuses SelectRequest. Passing InvalidId deselects the current
        /// character.
        /// </summary>
        public override bool SelectCharacterRequest(int id)
        {
            if (characterSelectionEnabled)
            {
                Person prevSelectedPerson = null;
                Person newSelectedPerson = null;
                if (selectedCharacterId_ != PersonData.InvalidId)
                    persons.TryGetValue(selectedCharacterId_, out prevSelectedPerson);
                // prev==null when initial selection, or previously selected person died

                if (id == PersonData.InvalidId)
                {
                }
                else
                {
                    // the same selected - don't deselect
                    if (selectedCharacterId_ != PersonData.InvalidId && id == selectedCharacterId_)
                    {
                        return true;
                    }
                    // Edit mode blocks only selecting. The InvalidId path skips this check, so
                    // deselecting still works in edit mode.
                    if (gameCore.equipmentManager.isInEditMode || !persons.TryGetValue(id, out newSelectedPerson))
                    {
                        return false;
                    }
                }

                // new == null only on deselect, case 1
                if (newSelectedPerson == null || newSelectedPerson.SelectRequest())
                {
                    selectedCharacterId_ = id;
                    if (prevSelectedPerson != null)
                    {
                        prevSelectedPerson.OnDeselected();
                        StaticEvent<Events.SetSelectionEvent.Delegate, Person, bool>.Send(prevSelectedPerson, false);
                    }
                    if (newSelectedPerson != null)
                    {
                        newSelectedPerson.OnSelected();
                        StaticEvent<Events.SetSelectionEvent.Delegate, Person, bool>.Send(newSelectedPerson, true);
                        
                        // The analytics event is sent only when a person is selected, not on
                        // deselect.
                        global::Core.PersistentCore.instance.analytics.DetailGameEvent(
                            "Client Select", null, null);
                    }

                    return true;
                }
            }
            return false;
        }

        public override void DeselectCharacterIfSelectedRequest(int id)
        {
            Person person;
            if (persons.TryGetValue(id, out person))
            {
                DeselectCharacterIfSelectedRequest(person);
            }
        }

        /// <summary>
        /// A save is scheduled only when the person accepts the kick.
        /// </summary>
        public override bool KickRequest(int id)
        {
            Person person;
            if (persons.TryGetValue(id, out person))
            {
                if (person.KickRequest())
                {
                    gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    return true;
                }
            }
            return false;
        }

        public override bool ClaimQuestRequest(Person person)
        {
            // person must not be null; the id overload returns false for unknown ids before
            // reaching this.
            return person.ClaimQuestRequest();
        }

        public override bool ClaimQuestRequest(int id)
        {
            Person person;
            if (persons.TryGetValue(id, out person))
            {
                return ClaimQuestRequest(person);
            }
            return false;
        }

        public override void SkipExerciseRequest(int id)
        {
            Person person;
            if (persons.TryGetValue(id, out person))
            {
                person.SkipExercise();
            }
        }

        /// <summary>
        /// Deselection runs before the flag is cleared, because SelectCharacterRequest does nothing
        /// once characterSelectionEnabled is false.
        /// </summary>
        public override void SetCharactersSelectionMode(bool allowSelection)
        {
            if (!allowSelection && selectedCharacterId_ != PersonData.InvalidId)
                SelectCharacterRequest(PersonData.InvalidId);
            characterSelectionEnabled = allowSelection;
        }

        protected override void Reinit()
        {
            base.Reinit();
            selectedCharacterId_ = PersonData.InvalidId;
        }

        public override void OnLoaded(bool success)
        {
            if(success)
            {
                // Sentenced records are dropped from the saved list before instantiation, so they
                // are never turned into live persons.
                persistentData.personsData.RemoveAll(x => x.state == PersonState.Sentenced);
                foreach (var p in persistentData.personsData)
                {
                    Person person = Person.Instantiate(this, p);
                    // Instantiate can return null. That record stays in personsData but gets no
                    // live person.
                    if(person != null)
                    {
                        persons.Add(person.id, person);
                    }
                }
                foreach (Person person in persons.Values)
                {
                    person.OnLoaded();
                }
            }
            else
            {
                // Reinit also resets selectedCharacterId_ to InvalidId.
                persons.Clear();
                Reinit();
            }
        }

        /// <summary>
        /// Does nothing unless this person is the current selection. Unlike SelectCharacterRequest,
        /// it ignores characterSelectionEnabled and edit mode.
        /// </summary>
        private void DeselectCharacterIfSelectedRequest(Person person)
        {
            if (person.id == selectedCharacterId_)
            {
                selectedCharacterId_ = PersonData.InvalidId;
                person.OnDeselected();
                StaticEvent<Events.SetSelectionEvent.Delegate, Person, bool>.Send(person, false);
            }
        }

        private void OnRoomDeactivatedEvent(string roomName)
        {
            // Any room deactivation deselects the current character, whichever room that character
            // is in. The call goes through gameCore.personManager rather than this instance.
            gameCore.personManager.DeselectCharacterIfSelectedRequest(gameCore.personManager.selectedCharacterId);
        }

    }
}
