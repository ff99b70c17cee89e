/*
 * Keeps the game's characters (visitors, passersby, sportsmen, juicers, trainers and trainer
 * clients) in one id-keyed collection, builds them with random or table-driven looks, and keeps
 * their saved data in step with that collection. Each create or convert method adds or swaps the
 * entry in both the persons dictionary and persistentData.PersonsData, then usually schedules a
 * save. Events that characters raise are subscribed in PreStart and removed in CleanUp, and most
 * handlers forward them to the presenter by character id. Update ticks every character each frame,
 * while sentenced characters are only queued by id and are destroyed and dropped from both
 * collections later, in LateUpdate. Reinit, run for default data or before a load, destroys all
 * characters and empties the save model, and Deserialize then swaps in the loaded model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Collections;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.View.Actors.Settings;
using UnityEngine;
using Object = UnityEngine.Object;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
    /// <summary>
    /// Abstract base for the logic-side character manager; subclasses supply visitor creation and
    /// post-load handling and override the request methods that only return false or do nothing
    /// here.
    /// </summary>
    public abstract class LogicPersonManagerBase : LogicComponent<IPresentationCharacterManager, ILogicPersonManager>, ILogicPersonManager, IPersonManager, IPersistent<CharactersSaveModel>
    {
        /// <summary>
        /// Starting capacity for the persons dictionary built in PreStart.
        /// </summary>
        protected static readonly int personsInitialCapacity = 64;

        /// <summary>
        /// Every live character, keyed by the id handed out by the dictionary's ProposeKey or
        /// ProposeNegativeKeyAtFirst when the character is made. Created in PreStart, so it is null
        /// until then.
        /// </summary>
        protected AutoKeyIntDictionary<Person> persons;
        /// <summary>
        /// Backing fields for the three skip-settings properties; each is null until its property
        /// is first read, then reused.
        /// </summary>
        protected ISkipSettings cachedWorkoutSkipSettings;
        protected ISkipSettings cachedWorkoutSkipSettingsNoFree;
        protected ISkipSettings cachedSkipAllSkipSettings;
        /// <summary>
        /// Save model for all characters. Create methods add to PersonsData directly, so this same
        /// object is what Serialize hands back.
        /// </summary>
        protected CharactersSaveModel persistentData;
        /// <summary>
        /// Ids of characters that raised CharacterSentencedEvent, held without duplicates until
        /// CleanupSentenced destroys them.
        /// </summary>
        protected List<int> sentencedPersons = new List<int>(16);

        public abstract PersonVisitor CreateVisitor(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null,
            List<VisitorQuestObjectiveData> predefined = null);

         public abstract void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC);

        [Inject] public Facades.LogicSportsmen Sportsmen { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public global::GalraLio.MyGym.Logic.Core.Game Game { get; set; }

        /// <summary>
        /// Scans every entry for a matching Person.id rather than using the key. When nothing
        /// matches, FirstOrDefault yields a default pair whose Value is null, so null comes back.
        /// </summary>
        public Person GetPersonById(int id)
        {
            return persons.FirstOrDefault(pair => pair.Value.id == id).Value;
        }

        /// <summary>
        /// In this base no character is ever selected; subclasses that support selection override
        /// both of these.
        /// </summary>
        public virtual bool hasSelection => false;
        public virtual int selectedCharacterId => PersonData.InvalidId;

        IDictionary<int, Person> IPersonManager.persons => persons;

        /// <summary>
        /// Kept in the save model rather than a field, so Cleanup resets it to 0 and it is stored
        /// and restored with the characters.
        /// </summary>
        int IPersonManager.sportsmenCapacityLevel
        {
            get => persistentData.SportsmenStorageLevel;
            set => persistentData.SportsmenStorageLevel = value;
        }

        /// <summary>
        /// Built lazily from the balance table on first read and cached, so later changes to that
        /// table entry are not picked up.
        /// </summary>
        public ISkipSettings ExerciseSkipSettings => cachedWorkoutSkipSettings ??
                                                     (cachedWorkoutSkipSettings =
                                                         new BalanceDataSkipSettings(DataTables.instance.balanceData.Characters.exerciseSkipSettings));

        
        public ISkipSettings ExerciseSkipSettingsNoFree => cachedWorkoutSkipSettingsNoFree ??
                                                     (cachedWorkoutSkipSettingsNoFree =
                                                         new BalanceDataSkipSettings(DataTables.instance.balanceData.Characters.exerciseSkipSettingsNoFree));
        /// <summary>
        /// Same lazy caching as the exercise skip settings, using the skip-all entry of the balance
        /// table.
        /// </summary>
        public ISkipSettings SkipAllSkipSettings => cachedSkipAllSkipSettings ??
                                                    (cachedSkipAllSkipSettings =
                                                        new BalanceDataSkipSettings(DataTables.instance.balanceData.Characters.skipAllSkipSettings));

        public Priority LoadPriority => Priority.Simple;

        /// <summary>
        /// Total bucks cost to skip every visitor that allows skip-all. Null below the configured
        /// start level, and null when that total is zero or less. Example: two eligible visitors
        /// costing 3 and 4 give a BucksOnly cost of 7.
        /// </summary>
        public Cost SkipCostForAllVisitors
        {
            get
            {
                if (PlayerProfile.level < DataTables.instance.balanceData.Constants.skipAllStartLevel)
                    return null;

                IEnumerable<PersonVisitor> visitors =
                    persons.Values.OfType<PersonVisitor>().Where(p => p.CanSkipAll);

                int skipAllCost = visitors.Sum(visitor => visitor.SkipAllCost);
                return skipAllCost > 0 ? new Cost(Cost.CostType.BucksOnly, skipAllCost) : null;
            }
        }

        protected LogicPersonManagerBase()
        {
        }

        /// <summary>
        /// Creates the persons dictionary and subscribes every character event handler. Any event
        /// added here needs its matching removal in CleanUp, or the handler stays attached after
        /// this component is torn down.
        /// </summary>
        protected override void PreStart()
        {
            persons = new AutoKeyIntDictionary<Person>(personsInitialCapacity);

            SetSelectionEvent.Event += OnSetSelectionEvent;
            Events.CharacterStateChangedEvent.Event += OnCharacterStateChangedEvent;
            CharacterDeathEvent.Event += OnCharacterDeathEvent;
            Events.CharacterEnteredRoomEvent.Event += OnCharacterEnteredRoomEvent;
            Events.CharacterLeavingRoomEvent.Event += OnCharacterLeavingRoomEvent;
            Events.CharacterTypeChangedEvent.Event += OnCharacterTypeChangedEvent;
            CharacterSentencedEvent.Event += OnCharacterSentencedEvent;

            CharacterTransferEvent.Event += OnCharacterTransferEvent;
            MoveCharacterEvent.Event += OnMoveCharacterEvent;
            StopCharacterEvent.Event += OnStopCharacterEvent;
            TeleportCharacterEvent.Event += OnTeleportCharacterEvent;
            ChangeCharacterMovementModeEvent.Event += OnChangeCharacterMovementModeEvent;
            CharacterSchedulePendingExerciseEvent.Event += OnCharacterSchedulePendingExerciseEvent;
            CharacterSwitchPendingExerciseEvent.Event += OnCharacterSwitchPendingExerciseEvent;
            CharacterCancelPendingExerciseEvent.Event += OnCharacterCancelPendingExerciseEvent;
            CharacterStartExerciseEvent.Event += OnCharacterStartExerciseEvent;
            CharacterSwitchExerciseEvent.Event += OnCharacterSwitchExerciseEvent;
            CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
            PlayEmoteAnimationEvent.Event += OnPlayEmoteAnimationEvent;
            CharacterLookAtEvent.Event += OnCharacterLookAtEvent;
            CharacterRefusedExerciseEvent.Event += OnCharacterRefusedExerciseEvent;
            CharacterReadyToSkipExerciseEvent.Event += OnCharacterReadyToSkipExerciseEvent;
            Events.CharacterAppearanceChangedEvent.Event += OnCharacterAppearanceChangedEvent;
            Events.SportsmanTypeChangedEvent.Event += OnSportsmanTypeChangedEvent;
            Events.CharacterLevelUpEvent.Event += OnCharacterLevelUpEvent;
        }

        /// <summary>
        /// Mirror of PreStart: unsubscribes each handler that PreStart attached.
        /// </summary>
        protected override void CleanUp()
        {
            SetSelectionEvent.Event -= OnSetSelectionEvent;
            Events.CharacterStateChangedEvent.Event -= OnCharacterStateChangedEvent;
            CharacterDeathEvent.Event -= OnCharacterDeathEvent;
            Events.CharacterEnteredRoomEvent.Event -= OnCharacterEnteredRoomEvent;
            Events.CharacterLeavingRoomEvent.Event -= OnCharacterLeavingRoomEvent;
            Events.CharacterTypeChangedEvent.Event -= OnCharacterTypeChangedEvent;
            CharacterSentencedEvent.Event -= OnCharacterSentencedEvent;

            CharacterTransferEvent.Event -= OnCharacterTransferEvent;
            MoveCharacterEvent.Event -= OnMoveCharacterEvent;
            StopCharacterEvent.Event -= OnStopCharacterEvent;
            TeleportCharacterEvent.Event -= OnTeleportCharacterEvent;
            ChangeCharacterMovementModeEvent.Event -= OnChangeCharacterMovementModeEvent;
            CharacterSchedulePendingExerciseEvent.Event -= OnCharacterSchedulePendingExerciseEvent;
            CharacterSwitchPendingExerciseEvent.Event -= OnCharacterSwitchPendingExerciseEvent;
            CharacterCancelPendingExerciseEvent.Event -= OnCharacterCancelPendingExerciseEvent;
            CharacterStartExerciseEvent.Event -= OnCharacterStartExerciseEvent;
            CharacterSwitchExerciseEvent.Event -= OnCharacterSwitchExerciseEvent;
            CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
            PlayEmoteAnimationEvent.Event -= OnPlayEmoteAnimationEvent;
            CharacterLookAtEvent.Event -= OnCharacterLookAtEvent;
            CharacterRefusedExerciseEvent.Event -= OnCharacterRefusedExerciseEvent;
            CharacterReadyToSkipExerciseEvent.Event -= OnCharacterReadyToSkipExerciseEvent;
            Events.CharacterAppearanceChangedEvent.Event -= OnCharacterAppearanceChangedEvent;
            Events.SportsmanTypeChangedEvent.Event -= OnSportsmanTypeChangedEvent;
            Events.CharacterLevelUpEvent.Event -= OnCharacterLevelUpEvent;
        }

        /// <summary>
        /// Advances every character's current task by this frame's delta time, but only after the
        /// game has started and while it is not paused.
        /// </summary>
        protected override void Update()
        {
            if (!Game.HasStarted || Game.IsGamePaused)
                return;

            float dt = Time.deltaTime;
            foreach (var idPersonPair in persons)
                idPersonPair.Value.UpdateTask(dt);
        }

        /// <summary>
        /// Sentenced characters are destroyed here, after every UpdateTask call for the frame has
        /// run, rather than in the sentence handler itself; like Update, this is skipped while the
        /// game is not started or is paused.
        /// </summary>
        protected override void LateUpdate()
        {
            if (!Game.HasStarted || Game.IsGamePaused)
                return;

            CleanupSentenced();

        }

        /// <summary>
        /// Creates a saved juicer, but only when the storage balance data has at least one resource
        /// in the "Juice" category; otherwise returns null and nothing is created.
        /// </summary>
        public virtual PersonJuicer CreateJuicer(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null)
        {
            var juiceTypes = DataTables.instance.balanceData.Storage.Resources.Where(x => x.Value.category == "Juice").ToArray();

            if (juiceTypes.Length == 0)
            {
                return null;
            }

            // The id is taken before building the data so the quest data, the person data and the
            // dictionary key all share it.
            int id = persons.ProposeKey();

            var data = new JuiceQuestData(id);
            var personJuicerData = new PersonJuicerData(id, 100, roomName, data);
            // Added to the save list before the person object exists, so the saved entry and the
            // live person hold the same data object.
            persistentData.PersonsData.Add(personJuicerData);

            // randomize appearance
            RandomizeAppearance(ref personJuicerData.appearance, PersonAppearance.ViewType.Free, true, false);
            // Name is drawn after the appearance because the name tables depend on the gender just
            // randomized; unique by default.
            personJuicerData.name = GenerateRandomName(personJuicerData.appearance.gender);

            PersonJuicer person = new PersonJuicer(personJuicerData);
            Binder.injector.Inject(person);

            // Registered in persons before OnCreated and OnPostCreate run, so lookups by this id
            // already succeed during those calls.
            persons.Add(id, person);
            person.OnCreated(presenter, spawnZoneName);
            person.OnPostCreate(entranceMode);

            // Saves this frame so a new juicer is not lost if the game stops before the next save.
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return person;
        }

        /// <summary>
        /// Unlike the other create methods, a passerby is never added to persistentData and no save
        /// is scheduled, so it exists only in the live persons dictionary.
        /// </summary>
        public virtual PersonPasserby CreatePasserby(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null)
        {
            int id = persons.ProposeNegativeKeyAtFirst();
            var data = new PersonData(id, 1, roomName);

            // randomize appearance
            RandomizeAppearance(ref data.appearance, PersonAppearance.ViewType.DailyQuest, true, false);
            // Passing false skips the uniqueness check, so a passerby may share a name with
            // another character.
            data.name = GenerateRandomName(data.appearance.gender, false);

            PersonPasserby person = new PersonPasserby(data);
            Binder.injector.Inject(person);

            persons.Add(id, person);
            person.OnCreated(presenter, spawnZoneName);
            person.OnPostCreate(entranceMode);

            return person;
        }

        /// <summary>
        /// Creates a saved sportsman with a given gender. Appearance is randomized for a free look
        /// and then dressed in the sport club costume for sportsmanType; body type is forced to
        /// Slim afterwards because RandomizeAppearanceForSportsman leaves it untouched.
        /// </summary>
        public virtual PersonSportsman CreateSportsman(RoomType roomName, Person.EntranceMode entranceMode,
            SportsmanType sportsmanType, PersonAppearance.Gender gender, string name = null, string spawnZoneName = null)
        {
            int id = persons.ProposeKey();
            var personSportsmanData = new PersonSportsmanData(id, 100, roomName, sportsmanType);
            persistentData.PersonsData.Add(personSportsmanData);

            // randomize appearance
            RandomizeAppearanceForSportsman(ref personSportsmanData.appearance, gender, PersonAppearance.ViewType.IdleAndWorkout, sportsmanType);
            // A caller-supplied name is used as is; only a null name is replaced by a unique
            // random one.
            personSportsmanData.name = name ?? GenerateRandomName(gender);
            personSportsmanData.appearance.bodyType = PersonAppearance.BodyType.Slim;

            PersonSportsman person = new PersonSportsman(personSportsmanData);
            Binder.injector.Inject(person);

            persons.Add(id, person);
            person.OnCreated(presenter, spawnZoneName);
            person.OnPostCreate(entranceMode);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return person;
        }

        /// <summary>
        /// Variant that takes a ready appearance and only swaps its torso and legs for the sport
        /// club costume. The appearance must already have a bodyParts array with non-null entries
        /// at indices 1 and 2, since SelectCostumeForSportClub writes into them.
        /// </summary>
        public virtual PersonSportsman CreateSportsman(RoomType roomName, Person.EntranceMode entranceMode, SportsmanType sportsmanType,
            PersonAppearance appearance, string name = null, string spawnZoneName = null)
        {
            int id = persons.ProposeKey();
            var personSportsmanData = new PersonSportsmanData(id, 100, roomName, sportsmanType);
            personSportsmanData.appearance = appearance;
            personSportsmanData.name = name ?? GenerateRandomName(personSportsmanData.appearance.gender);
            UpdateSportsmanAppearance(ref personSportsmanData.appearance, sportsmanType);
            persistentData.PersonsData.Add(personSportsmanData);

            PersonSportsman person = new PersonSportsman(personSportsmanData);
            Binder.injector.Inject(person);

            persons.Add(id, person);
            person.OnCreated(presenter, spawnZoneName);
            person.OnPostCreate(entranceMode);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return person;
        }

        /// <summary>
        /// Creates a saved trainer whose look depends on how many trainers already exist.
        /// </summary>
        public virtual PersonTrainer CreateTrainer(RoomType roomName, Person.EntranceMode entranceMode, string name, string spawnZoneName = null)
        {
            int id = persons.ProposeKey();
            // Counted before the new trainer is added, so the first trainer gets index 0, the
            // second 1, and so on; that index picks costume rows whose viewTypeIndex matches.
            int trainerIdx = persons.Values.Count(x => x is PersonTrainer);
            var data = new PersonTrainerData(id, 1, roomName);
            SelectAppearanceForTrainer(ref data.appearance, trainerIdx);
            data.appearance.bodyType = PersonAppearance.BodyType.Slim; // bodyType is always Slim for a trainer
            data.name = name;
            persistentData.PersonsData.Add(data);
            PersonTrainer person = new PersonTrainer(data);
            Binder.injector.Inject(person);

            persons.Add(id, person);
            person.OnCreated(presenter, spawnZoneName);
            person.OnPostCreate(entranceMode);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return person;
        }

        /// <summary>
        /// Turns a visitor into a sportsman. The visitor builds the new person and hands back both
        /// its old and new data so the save list can swap one for the other.
        /// </summary>
        public virtual PersonSportsman BecameSportsman(PersonVisitor visitor, SportsmanType sportsmanType, RoomType roomName, Person.EntranceMode entranceMode)
        {
            var newSportsman = visitor.BecameSportsman(sportsmanType, out PersonVisitorData visitorData, out PersonSportsmanData sportsmanData);
            persistentData.PersonsData.Remove(visitorData);
            persistentData.PersonsData.Add(sportsmanData);
            // The visitor's entry is removed before the new one is added; the new person is added
            // under its own id.
            persons.Remove(visitor.id);
            persons.Add(newSportsman.id, newSportsman);

            visitor = null;

            // Listeners are told of the type change before OnConverted places the new sportsman in
            // the room.
            Events.CharacterTypeChangedEvent.Send(newSportsman);

            newSportsman.OnConverted(roomName, entranceMode);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return newSportsman;
        }

        /// <summary>
        /// Same conversion sequence as BecameSportsman, producing a juicer: swap the saved data,
        /// replace the dictionary entry, announce the type change, then convert.
        /// </summary>
        public virtual PersonJuicer BecameJuicer(PersonVisitor visitor, RoomType roomName, Person.EntranceMode entranceMode)
        {
            var newJuicer = visitor.BecameJuicer(out PersonVisitorData visitorData, out PersonJuicerData juicerData);
            persistentData.PersonsData.Remove(visitorData);
            persistentData.PersonsData.Add(juicerData);
            persons.Remove(visitor.id);
            persons.Add(newJuicer.id, newJuicer);

            visitor = null;

            Events.CharacterTypeChangedEvent.Send(newJuicer);

            newJuicer.OnConverted(roomName, entranceMode);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return newJuicer;
        }

        /// <summary>
        /// Converts a visitor into a trainer client and gives it a trainer-client costume while
        /// keeping its existing head.
        /// </summary>
        public virtual PersonTrainerClient BecameTrainerClient(PersonVisitor visitor, RoomType newRoomName)
        {
            var newTrainerClient = visitor.BecameTrainerClient(out PersonVisitorData visitorData, out PersonTrainerClientData trainerClientData);
            // generateHead is false, so RandomizeCostume copies the current head mesh and only
            // redraws torso and legs; this needs appearance.bodyParts to be already set.
            RandomizeCostume(ref trainerClientData.appearance, PersonAppearance.ViewType.TrainerClient, false, false);
            persistentData.PersonsData.Remove(visitorData);
            persistentData.PersonsData.Add(trainerClientData);
            persons.Remove(visitor.id);
            persons.Add(newTrainerClient.id, newTrainerClient);

            visitor = null;

            Events.CharacterTypeChangedEvent.Send(newTrainerClient);

            // The room passed to OnConverted is the one the new trainer client reports, and entry
            // is always immediate.
            newTrainerClient.OnConverted(newTrainerClient.roomType, Person.EntranceMode.ImmediateEntrance);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            return newTrainerClient;
        }

        /// <summary>
        /// Key lookup into persons; returns null for an unknown id.
        /// </summary>
        public Person GetPerson(int id)
        {
            return persons.TryGetValue(id, out Person person) ? person : null;
        }

        /// <summary>
        /// Counts characters that pass every given filter. personType must equal the runtime type
        /// exactly, so subclasses of it are not counted; a null or empty states list matches any
        /// state. Example: GetCharactersCount(typeof(PersonSportsman), null) counts every sportsman
        /// in any room and state.
        /// </summary>
        public int GetCharactersCount(Type personType = null, string roomName = null, params PersonState[] states)
        {
            int result = 0;
            foreach (var personPair in persons)
            {
                if (personType != null && personType != personPair.Value.GetType())
                    continue;

                if (roomName != null && roomName != personPair.Value.roomName)
                    continue;

                if (states == null || states.Length == 0 || states.Contains(personPair.Value.state))
                    result++;
            }

            return result;
        }

        public virtual bool SelectCharacterRequest(int id)
        {
            return false;
        }

        public virtual void DeselectCharacterIfSelectedRequest(int id)
        {
        }
        
        /// <summary>
        /// Returns null both for an unknown id and whenever the person itself has no quest stage.
        /// </summary>
        public QuestStage? GetQuestStage(int id)
        {
            if (persons.TryGetValue(id, out var person))
            {
                return person.GetQuestStage();
            }
            return null;
        }

        public virtual bool KickRequest(int id)
        {
            return false;
        }

        public virtual bool ClaimQuestRequest(Person person)
        {
            return false;
        }



        public virtual bool ClaimQuestRequest(int id)
        {
            return false;
        }

        /// <summary>
        /// Only player-controllable characters can be moved; returns true and schedules a save soon
        /// (not this frame) only when the person accepts the move.
        /// </summary>
        public virtual bool MoveCharacterRequest(int id, RoomCoordinates coords)
        {
            if (persons.TryGetValue(id, out Person person) &&
                person.isPlayerControllable)
            {
                Destination destination = new CoordinatesDestination(coords);
                if (person.MoveRequest(destination))
                {
                    ScheduleSave(ScheduledSaveType.SaveSoon);
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Unknown ids are ignored.
        /// </summary>
        public virtual void KillCharacterRequest(int id)
        {
            if (persons.TryGetValue(id, out Person person))
            {
                person.Kill();
            }
        }

        public virtual bool UseEquipmentRequest(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator)
        {
            return person.TryToUseEquipment(equipment, exercise, initiator);
        }

        public virtual bool SkipAll()
        {
            return false;
        }

        public virtual void SetCharactersSelectionMode(bool allowSelection)
        {
        }

        /// <summary>
        /// Returns a new list, so callers can keep iterating it while characters are added or
        /// removed.
        /// </summary>
        public IEnumerable<PersonSportsman> GetSportsmen()
        {
            return persons.Values.OfType<PersonSportsman>().ToList();
        }

        /// <summary>
        /// Same filtering as GetCharactersCount, limited to sportsmen; a null sportsmanType matches
        /// any type.
        /// </summary>
        public int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null,
            params PersonState[] states)
        {
            int result = 0;
            foreach (var value in persons.Values)
            {
                if (value is PersonSportsman sportsman)
                {
                    if (sportsmanType != null && sportsmanType != sportsman.sportsmanType)
                        continue;

                    if (roomName != null && roomName != value.roomName)
                        continue;

                    if (states == null || states.Length == 0 || states.Contains(value.state))
                        result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first sportsman that matches in dictionary iteration order, or null when
        /// none does.
        /// </summary>
        public PersonSportsman GetSportsman(SportsmanType? sportsmanType, RoomType roomName = RoomType.Invalid,
            params PersonState[] states)
        {
            foreach (var value in persons.Values)
            {
                if (value is PersonSportsman sportsman)
                {
                    if (sportsmanType != null && sportsmanType != sportsman.sportsmanType)
                        continue;

                    // RoomType.Invalid means any room.
                    if (roomName != RoomType.Invalid && roomName != value.roomType)
                        continue;

                    if (states == null || states.Length == 0 || states.Contains(value.state))
                        return sportsman;
                }
            }

            return null;
        }

        /// <summary>
        /// Asks up to count sportsmen of a type to quit and returns how many were asked.
        /// </summary>
        public int RemoveSportsmen(SportsmanType sportsmanType, int count)
        {
            // The cap counts sportsmen of this type in any state, but the selection below skips
            // those sentenced, leaving, working out or pending a workout, so fewer may quit.
            // Example: count 5 with 3 such sportsmen, one of them in Workout, gives a cap of 3,
            // but only 2 pass the filter, so 2 quit and 2 is returned.
            int sportsmanCount = Mathf.Min(count, GetSportsmanCount(sportsmanType, null));
            if (sportsmanCount <= 0)
                return 0;

            var sportsmenToQuit = persons.Values.OfType<PersonSportsman>()
                .Where(p => p.state != PersonState.Sentenced && p.state != PersonState.Leaving
                                                             && p.state != PersonState.Workout &&
                                                             p.state != PersonState.WorkoutPending &&
                                                             p.sportsmanType == sportsmanType)
                .Take(sportsmanCount).ToList();
            foreach (var person in sportsmenToQuit)
            {
                person.Quit();
            }

            return sportsmenToQuit.Count();
        }

        /// <summary>
        /// Builds "&lt;first&gt; &lt;last&gt;" from the gender's name tables, picking one entry
        /// from each at random.
        /// </summary>
        public string GenerateRandomName(PersonAppearance.Gender gender, bool unique = true)
        {
            string name;
            do
            {
                Dictionary<int, PersonName> personFirstName = gender == PersonAppearance.Gender.Male
                    ? DataTables.instance.personFirstNamesMale
                    : DataTables.instance.personFirstNamesFemale;
                Dictionary<int, PersonName> personLastName = gender == PersonAppearance.Gender.Male
                    ? DataTables.instance.personLastNamesMale
                    : DataTables.instance.personLastNamesFemale;

                // Random.Range with int arguments excludes the upper bound, so the index stays
                // within 0 to Count - 1.
                PersonName randomFirstName = personFirstName.Values.ElementAt(UnityEngine.Random.Range(0, personFirstName.Count));
                PersonName randomLastName = personLastName.Values.ElementAt(UnityEngine.Random.Range(0, personLastName.Count));
                name = $"{randomFirstName.name} {randomLastName.name}";
            } while (unique && persons.Values.Any(person => person.name == name));

            return name;
        }

        /// <summary>
        /// Wrapper that only swaps torso and legs for the sport club costume; gender must already
        /// be set on the appearance.
        /// </summary>
        public void UpdateSportsmanAppearance(ref PersonAppearance appearance, SportsmanType sportsmanType)
        {
            SelectCostumeForSportClub(ref appearance, sportsmanType);
        }

        /// <summary>
        /// The id is expected to exist: GetPerson returns null for an unknown id, and the name is
        /// then assigned through that result.
        /// </summary>
        public void SetPersonName(int id, string name)
        {
            Person person = GetPerson(id);
            person.name = name;
        }

        /// <summary>
        /// Builds a fresh appearance for the given trainer index without creating a trainer.
        /// </summary>
        public PersonAppearance GetTrainerAppearance(int trainerIdx)
        {
            PersonAppearance appearance = new PersonAppearance();
            SelectAppearanceForTrainer(ref appearance, trainerIdx);
            return appearance;
        }

        /// <summary>
        /// Takes the loaded model by reference, so later create, convert and cleanup calls change
        /// this same object.
        /// </summary>
        public virtual bool Deserialize(CharactersSaveModel obj)
        {
            persistentData = obj;
            return true;
        }

        public virtual CharactersSaveModel Serialize()
        {
            return persistentData;
        }

        /// <summary>
        /// Both a fresh start and a pending load go through Reinit, which clears every character
        /// before new data arrives.
        /// </summary>
        public virtual void InitDefaultData()
        {
            Reinit();
        }

        public virtual void OnPreLoad()
        {
            Reinit();
        }

        public virtual void OnLoaded(bool success)
        {
        }

        public virtual void OnLoadSkipped()
        {
        }

        protected virtual void Reinit()
        {
            Cleanup();
        }

        /// <summary>
        /// Destroys every live character, empties persons and the sentenced queue, and resets the
        /// save model's list and sportsmen storage level. endGame is passed on to each Destroy.
        /// </summary>
        void Cleanup(bool endGame = false)
        {
            foreach (var personPair in persons)
            {
                personPair.Value.Destroy(endGame);
            }

            persons.Clear();

            sentencedPersons.Clear();

            // Creates an empty model when none exists yet, so later create calls can always add to
            // PersonsData.
            if (persistentData == null)
            {
                persistentData = new CharactersSaveModel();
                persistentData.PersonsData = new List<PersonData>();
            }
            persistentData.PersonsData?.Clear();
            persistentData.SportsmenStorageLevel = 0;
        }

        /// <summary>
        /// Destroys each queued character still in persons. Its returned data is removed from the
        /// save list and its entry from persons. Ids no longer present are skipped.
        /// </summary>
        protected void CleanupSentenced()
        {
            if (sentencedPersons.Count > 0)
            {
                foreach (int id in sentencedPersons)
                {
                    if (persons.TryGetValue(id, out Person person))
                    {
                        // Deselects first, so selection is cleared before the character is
                        // destroyed.
                        if (selectedCharacterId == person.id)
                            DeselectCharacterIfSelectedRequest(selectedCharacterId);

                        PersonData removed = person.Destroy();
                        persistentData.PersonsData.Remove(removed);
                        persons.Remove(id);
                    }

                }

                // Once the queue had entries it is cleared and a save is scheduled, even if none
                // of the ids were still present.
                sentencedPersons.Clear();
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        /// <summary>
        /// Randomizes gender, race and body type, resets mood and allocates three body parts: head
        /// at 0, torso at 1, legs at 2. Each enum is drawn from 0 to its member count minus one, so
        /// this relies on the members being numbered from zero without gaps.
        /// </summary>
        protected void RandomizeAppearance(ref PersonAppearance appearance,
            PersonAppearance.ViewType viewType, bool generateHead = true, bool strictViewType = false)
        {
            appearance.visibleMood = PersonAppearance.VisibleMood.Default;
            appearance.gender = (PersonAppearance.Gender)UnityEngine.Random.Range(0, Enum.GetNames(typeof(PersonAppearance.Gender)).Length);
            appearance.race = (PersonAppearance.Race)UnityEngine.Random.Range(0, Enum.GetNames(typeof(PersonAppearance.Race)).Length);
            appearance.bodyType = (PersonAppearance.BodyType)UnityEngine.Random.Range(0, Enum.GetNames(typeof(PersonAppearance.BodyType)).Length);
            appearance.viewType = viewType;
            // A new array is always allocated here, so the following RandomizeCostume always finds
            // slot 0 empty when generateHead is false.
            appearance.bodyParts = new PersonAppearance.BodyPart[3];
            RandomizeCostume(ref appearance, viewType, generateHead, strictViewType);
        }

        /// <summary>
        /// Like RandomizeAppearance, but gender comes from the caller, body type is not set, and a
        /// free-look costume is drawn first so slots 1 and 2 exist before the sport club costume
        /// overwrites them.
        /// </summary>
        protected void RandomizeAppearanceForSportsman(ref PersonAppearance appearance, PersonAppearance.Gender gender,
            PersonAppearance.ViewType viewType, SportsmanType sportsmanType)
        {
            appearance.visibleMood = PersonAppearance.VisibleMood.SportsClub;
            appearance.gender = gender;
            appearance.race = (PersonAppearance.Race)UnityEngine.Random.Range(0, Enum.GetNames(typeof(PersonAppearance.Race)).Length);
            appearance.viewType = viewType;
            appearance.bodyParts = new PersonAppearance.BodyPart[3];

            RandomizeCostume(ref appearance, PersonAppearance.ViewType.Free, true, false);
            SelectCostumeForSportClub(ref appearance, sportsmanType);
        }

        /// <summary>
        /// Fills head, torso and legs from costume rows matching the appearance's gender and race.
        /// A row matches the view type when it is marked anyViewType (only with strictViewType
        /// false) or has exactly this viewType. Example: with strictViewType true, a row marked
        /// anyViewType but of another viewType is excluded.
        /// </summary>
        protected void RandomizeCostume(ref PersonAppearance appearance, PersonAppearance.ViewType viewType,
            bool generateHead = true, bool strictViewType = false)
        {
            var face = new PersonAppearance.BodyPart();
            var torso = new PersonAppearance.BodyPart();
            var legs = new PersonAppearance.BodyPart();

            PersonAppearance.Gender gender = appearance.gender;
            PersonAppearance.Race race = appearance.race;

            var costumes =
                DataTables.instance.costumes.Where(costume =>
                    (!strictViewType && costume.anyViewType || costume.viewType == viewType) &&
                    costume.gender == gender &&
                    (costume.anyRace || costume.race == race)).ToArray();

            // With no matching rows, all three slots still get fresh, unset body parts, so any
            // previous head or clothes are lost.
            if (costumes.Length != 0)
            {
                if (generateHead)
                {
                    var faces = costumes.Where(costume => costume.partType == PersonAppearance.BodyPart.PartType.Head)
                        .ToArray();
                    if (faces.Length != 0)
                    {
                        face.meshIdx = faces.ElementAt(UnityEngine.Random.Range(0, faces.Length))
                            .meshId;
                    }
                }
                else if (appearance.bodyParts[0] != null)
                {
                    face.meshIdx = appearance.bodyParts[0].meshIdx;
                }

                var torsos = costumes.Where(costume => costume.partType == PersonAppearance.BodyPart.PartType.Torso)
                    .ToArray();
                if (torsos.Length != 0)
                {
                    torso.clothesIdx = torsos.ElementAt(UnityEngine.Random.Range(0, torsos.Length)).textureId;
                }

                var legComponents = costumes.Where(costume => costume.partType == PersonAppearance.BodyPart.PartType.Legs)
                    .ToArray();
                if (legComponents.Length != 0)
                {
                    legs.clothesIdx = legComponents.ElementAt(UnityEngine.Random.Range(0, legComponents.Length))
                        .textureId;
                }
            }


            appearance.bodyParts[0] = face;
            appearance.bodyParts[1] = torso;
            appearance.bodyParts[2] = legs;
        }

        /// <summary>
        /// Overwrites only the clothes index of slots 1 and 2 with the first sport costume for this
        /// sportsman type and gender. A missing row only logs an error and leaves that slot as it
        /// was; slots 1 and 2 must be non-null.
        /// </summary>
        protected void SelectCostumeForSportClub(ref PersonAppearance appearance, SportsmanType sportsmanType)
        {
            PersonAppearance.Gender gender = appearance.gender;

            var torso = DataTables.instance.sportCostumes.FirstOrDefault(i =>
                i.sportsmanType == sportsmanType && i.gender == gender && i.bodyPart == PersonAppearance.BodyPart.PartType.Torso);
            var legs = DataTables.instance.sportCostumes.FirstOrDefault(i =>
                i.sportsmanType == sportsmanType && i.gender == gender && i.bodyPart == PersonAppearance.BodyPart.PartType.Legs);

            if (torso != null)
            {
                appearance.bodyParts[1].clothesIdx = torso.costumeId;
            }
            else
            {
                Debug.LogErrorFormat("Can't find sport costume for {{sportsmanType={0}; gender={1}; bodyPart=Torso}}, skip setting appearance for this", sportsmanType, gender);
            }
            if (legs != null)
            {
                appearance.bodyParts[2].clothesIdx = legs.costumeId;
            }
            else
            {
                Debug.LogErrorFormat("Can't find sport costume for {{sportsmanType={0}; gender={1}; bodyPart=Legs}}, skip setting appearance for this", sportsmanType, gender);
            }
        }

        /// <summary>
        /// Dresses a trainer from the costume rows whose viewType is Trainer and whose
        /// viewTypeIndex equals the given index, taking the first row for each part. Gender and
        /// race are set only when a head row exists; otherwise they keep their previous values.
        /// </summary>
        protected void SelectAppearanceForTrainer(ref PersonAppearance appearance, int viewTypeIndex)
        {
            appearance.visibleMood = PersonAppearance.VisibleMood.Default;
            appearance.bodyType = PersonAppearance.BodyType.Slim;
            appearance.viewType = PersonAppearance.ViewType.Trainer;
            appearance.bodyParts = new PersonAppearance.BodyPart[3];

            var face = new PersonAppearance.BodyPart();
            var torso = new PersonAppearance.BodyPart();
            var legs = new PersonAppearance.BodyPart();

            // Head, torso and legs are looked up separately, so any single missing part only logs
            // an error and leaves that part unset.
            Costume faces = DataTables.instance.costumes.Where(costume =>
                    costume.viewType == PersonAppearance.ViewType.Trainer &&
                    costume.partType == PersonAppearance.BodyPart.PartType.Head &&
                    costume.viewTypeIndex == viewTypeIndex)
                .FirstOrDefault();
            if (faces != null)
            {
                appearance.gender = faces.gender;
                appearance.race = faces.race;
                face.meshIdx = faces.meshId;
            }
            else
            {
                Debug.LogErrorFormat("Cannot customize head body part for a trainer with View Type Index: {0}.",
                    viewTypeIndex);
            }

            Costume torsos = DataTables.instance.costumes.Where(costume =>
                    costume.viewType == PersonAppearance.ViewType.Trainer &&
                    costume.partType == PersonAppearance.BodyPart.PartType.Torso &&
                    costume.viewTypeIndex == viewTypeIndex)
                .FirstOrDefault();
            if (torsos != null)
            {
                torso.clothesIdx = torsos.textureId;
            }
            else
            {
                Debug.LogErrorFormat("Cannot customize torso body part for a trainer with View Type Index: {0}.",
                    viewTypeIndex);
            }

            Costume legComponents = DataTables.instance.costumes.Where(costume =>
                    costume.viewType == PersonAppearance.ViewType.Trainer &&
                    costume.partType == PersonAppearance.BodyPart.PartType.Legs &&
                    costume.viewTypeIndex == viewTypeIndex)
                .FirstOrDefault();
            if (legComponents != null)
            {
                legs.clothesIdx = legComponents.textureId;
            }
            else
            {
                Debug.LogErrorFormat("Cannot customize legs body part for a trainer with View Type Index: {0}.",
                    viewTypeIndex);
            }

            appearance.bodyParts[0] = face;
            appearance.bodyParts[1] = torso;
            appearance.bodyParts[2] = legs;
        }

        /// <summary>
        /// Notifies the presenter only when it is the game presenter, then raises
        /// CharacterSelectionEvent for listeners by id.
        /// </summary>
        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            (presenter as PresentationCharacterManagerGame)?.OnCharacterSelectionEvent(person.id, selected, focus);
            CharacterSelectionEvent?.Invoke(person.id, selected, focus);
        }

        /// <summary>
        /// Forwards the state change by id to a base-type presenter, then raises
        /// CharacterStateChangedEvent.
        /// </summary>
        private void OnCharacterStateChangedEvent(Person person, PersonState oldState, PersonState newState)
        {
            (presenter as PresentationCharacterManagerBase)?.OnCharacterStateChangedEvent(person.id, oldState, newState);
            CharacterStateChangedEvent?.Invoke(person.id, oldState, newState);
        }

        /// <summary>
        /// Asks the presenter to destroy the character's view; the logic-side person is removed
        /// only through the sentence queue.
        /// </summary>
        private void OnCharacterDeathEvent(int id)
        {
            presenter?.DestroyCharacterRequest(id);
        }

        private void OnCharacterEnteredRoomEvent(Person person)
        {
            (presenter as PresentationCharacterManagerBase)?.OnCharacterEnteredRoomEvent(person.id);
        }

        private void OnCharacterLeavingRoomEvent(Person person, bool kicked)
        {
            (presenter as PresentationCharacterManagerBase)?.OnCharacterLeavingRoomEvent(person.id, kicked);
        }

        private void OnCharacterTypeChangedEvent(Person person)
        {
            (presenter as PresentationCharacterManagerBase)?.OnCharacterTypeChangedEvent(person.id, person);
        }

        /// <summary>
        /// Queues the id once even if the event fires several times in a frame; removal happens in
        /// CleanupSentenced.
        /// </summary>
        private void OnCharacterSentencedEvent(Person person)
        {
            int id = person.id;
            if (!sentencedPersons.Contains(id))
                sentencedPersons.Add(id);
        }

        /// <summary>
        /// The movement and animation handlers below pass straight to the presenter by person id
        /// and, unlike the cast-based ones, do not check it for null first.
        /// </summary>
        private void OnCharacterTransferEvent(Person person, RoomType newRoomName)
        {
            presenter.TransferCharacterRequest(person.id, newRoomName);
        }

        private void OnMoveCharacterEvent(Person person, Destination destination, IMovementSettingsInfo movementSettingsInfo,
            Action<int, MovementResult> onComplete)
        {
            presenter.MoveCharacterRequest(person.id, destination, movementSettingsInfo, onComplete);
        }

        private void OnStopCharacterEvent(Person person)
        {
            presenter.StopCharacterRequest(person.id);
        }

        private void OnTeleportCharacterEvent(Person person, Destination destination)
        {
            presenter.TeleportCharacterRequest(person.id, destination);
        }

        private void OnChangeCharacterMovementModeEvent(Person person, MovementMode mode)
        {
            presenter.ChangeCharacterMovementModeRequest(person.id, mode);
        }

        /// <summary>
        /// Pending exercise handlers reach the presenter only when it is the game presenter;
        /// equipment and exercise are sent by id.
        /// </summary>
        private void OnCharacterSchedulePendingExerciseEvent(Person person, Equipment equipment, Exercise exercise,
            ExerciseInitiator initiator, TimeSpan duration)
        {
            (presenter as PresentationCharacterManagerGame)?.OnCharacterSchedulePendingExerciseEvent(person.id,
                equipment.id, exercise.id, initiator, duration);
        }

        private void OnCharacterSwitchPendingExerciseEvent(Person person, Exercise exercise,
            TimeSpan duration)
        {
            (presenter as PresentationCharacterManagerGame)?.OnCharacterSwitchPendingExerciseEvent(person.id,
                exercise.id, duration);
        }

        private void OnCharacterCancelPendingExerciseEvent(Person person, Equipment equipment)
        {
            (presenter as PresentationCharacterManagerGame)?.OnCharacterCancelPendingExerciseEvent(person.id, equipment.id);
        }

        /// <summary>
        /// Starts the exercise view, and records a Start Exercise analytics event only when the
        /// Restored flag is absent.
        /// </summary>
        private void OnCharacterStartExerciseEvent(Person person, Equipment equipment, Exercise exercise,
            ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            presenter.StartExerciseRequest(person.id, equipment.id, exercise.tier, exercise.characterAnimation,
                initiator, duration, flags, speed);
            if ((flags & ExerciseFlags.Restored) == 0)
            {
                Analytics.DetailedGameEvent("Start Exercise", new GameEventParam("Equipment Name", equipment.estateType.locNameId),
                    new GameEventParam("Exercise Name", exercise.locNameId));
            }
        }

        private void OnCharacterSwitchExerciseEvent(Person person, Exercise exercise,
            float speed)
        {
            presenter.SwitchExerciseRequest(person.id, exercise.tier, exercise.characterAnimation, speed);
            Analytics.DetailedGameEvent("Switch Exercise", new GameEventParam("Exercise Name", exercise.locNameId));
        }

        /// <summary>
        /// Equipment may be null here; -1 is sent as its id in that case.
        /// </summary>
        private void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise,
            ExerciseInitiator initiator, ExerciseFlags flags)
        {
            presenter.EndExerciseRequest(person.id, equipment?.id ?? -1, exercise, initiator, flags);
        }

        private void OnPlayEmoteAnimationEvent(Person person, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
        {
            presenter.PlayEmoteAnimationRequest(person.id, animationId, loopCount, rotateTowardsCamera, onComplete);
        }

        private void OnCharacterLookAtEvent(Person person, Destination lookAtDestination, Action onComplete)
        {
            presenter.PersonLookAtRequest(person.id, lookAtDestination, onComplete);
        }

        private void OnCharacterRefusedExerciseEvent(Person person, Equipment equipment, Exercise exercise)
        {
            (presenter as PresentationCharacterManagerGame)?.OnCharacterRefusedExerciseEvent(person.id, equipment.id, exercise.id);
        }

        /// <summary>
        /// Shows the skip prompt only for characters other than trainer clients, and only when more
        /// than 5 remains on TimeLeft.
        /// </summary>
        private void OnCharacterReadyToSkipExerciseEvent(Person person, Equipment equipment, Exercise exercise)
        {
            // trainer client do not send this event - wont use skip token
            if (person is PersonTrainerClient)
                return;

            if (person.TimeLeft <= 5)
            {
                return;
            }

            (presenter as PresentationCharacterManagerGame)?.OnCharacterReadyToSkipExerciseEvent(person.id, equipment.id, exercise.id);
        }

        private void OnCharacterAppearanceChangedEvent(Person person)
        {
            (presenter as PresentationCharacterManagerBase)?.OnCharacterAppearanceChangedEvent(person.id);
        }

        /// <summary>
        /// Not sent to the presenter; only raised to listeners of SportsmanTypeChangedEvent.
        /// </summary>
        private void OnSportsmanTypeChangedEvent(PersonSportsman sportsman, SportsmanType newSportsmanType)
        {
            SportsmanTypeChangedEvent?.Invoke(sportsman.id, newSportsmanType);
        }

        private void OnCharacterLevelUpEvent(Person person, int newLevel)
        {
            (presenter as PresentationCharacterManagerGame)?.OnCharacterLevelUpEvent(person.id, newLevel);
        }

        public virtual void DeselectCharacterIfSelectedRequest()
        {
        }

        /// <summary>
        /// Raised from OnSetSelectionEvent with the person id, selected flag and focus flag.
        /// </summary>
        public event CharacterSelectionEvent CharacterSelectionEvent;

        /// <summary>
        /// Raised from OnCharacterStateChangedEvent with the id plus the old and new state.
        /// </summary>
        public event CharacterStateChangedEvent CharacterStateChangedEvent;

        public event CharacterEnteredRoomEvent CharacterEnteredRoomEvent;

        public event CharacterLeavingRoomEvent CharacterLeavingRoomEvent;

        public event CharacterTypeChangedEvent CharacterTypeChangedEvent;

        public event CharacterAppearanceChangedEvent CharacterAppearanceChangedEvent;

        /// <summary>
        /// Raised from OnSportsmanTypeChangedEvent with the sportsman id and its new type.
        /// </summary>
        public event SportsmanTypeChangedEvent SportsmanTypeChangedEvent;
    }
}
