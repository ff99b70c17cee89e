using System;
using System.Linq;
using UnityEngine;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData;
using static GalraLio.MyGym.Data.BalanceData.CharactersBalance;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Commands.Game.Person;
using Random = UnityEngine.Random;


namespace GalraLio.MyGym.Logic.Persons
{
    public abstract class Person : IPersonInfo, ISkippable, ITimedProcess, ICanSpeedUpExercise
    {
        public enum EntranceMode
        {
            ImmediateEntrance,
            ImmediateEntranceFast,
            GoToQueue,
            NoMove
        }

        public enum IdleType
        {
            Idle,
            IdleWalking,
            IdleInteraction
        }

        private static readonly string instantiateMethodName = "Instantiate";
        private static readonly Type[] instantiateMethodParameterTypes = new[] { typeof(PersonData), typeof(bool) };
        protected Tasks.Task task;
        private static Type[] personTypesCache;

        #region Dependencies

        [Inject]
        public IPersonManager PersonManager { get; set; }
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public Game Game { get; set; }
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public SaveRequested SaveRequested { get; set; }
        [Inject]
        public ISkipStrategy SkipStrategy { get; set; }
        [Inject]
        public ExerciseSkipRequested ExerciseSkipRequested { get; set; }
        [Inject]
        public ExerciseSpeededUp ExerciseSpeededUp { get; set; }
        [Inject]
        public IDateTime DateTime { get; set; }

        #endregion

        public int id => data.id;

        public string name
        {
            get
            {
                return data.name;
            }
            set
            {
                SetName(value);
            }
        }

        public PersonState state => data.state;

        public RoomCoordinates position => data.position;

        public float heading => data.heading;

        public PersonAppearance appearance => data.appearance;

        public string roomName => data.roomName.ToString();

        public RoomType roomType => data.roomName;

        public int workoutEquipmentId => data.workoutEquipmentId;

        public Exercise workoutExercise => data.workoutExercise;

        public float exerciseTotalTime => data.exerciseTotalTime;

        public DateTime exerciseEndTime => data.exerciseEndTime;

        public DateTime spawnTime => data.spawnTime;

        public bool isTraining => data.isTraining;

        public bool isNotLeavingOrDead => data.isNotLeavingOrDead;

        public IdleType idleType { get; set; }

        public int followingPersonId { get; private set; }
        public MovementSettings followMovementSettings { get; private set; }

        public Equipment workoutEquipment
        {
            get
            {
                Equipment equipment;
                if (data.workoutEquipmentId != EquipmentData.InvalidId
                    && EquipmentManager.Equipments.TryGetValue(data.workoutEquipmentId, out equipment))
                {
                    return equipment;
                }
                return null;
            }
        }
        protected PersonData data { get; }

        public abstract string spawnRoomZoneName { get; }

        public abstract string despawnRoomZoneName { get; }

        public abstract string lobbyRoomZoneName { get; }

        public abstract string idleZoneName { get; }

        public abstract void OnLoaded();

        public virtual bool isSelectable => data.isSelectable;

        public virtual bool isPlayerControllable => data.isPlayerControllable;

        public virtual bool canBeTrainedByPlayer => false;

        public virtual bool useExtendedIdleAnimation => state != PersonState.InQueue;

        public virtual int stoppedAvoidanceDelta => 0;

        public virtual bool CanSetTask => (data.state == PersonState.Idle || data.state == PersonState.ExerciseComplete) && (task == null || task.Interruptable);

        public virtual bool CanPerformIdleRoutines => state == PersonState.Idle || state == PersonState.InQueue;

        public virtual bool CanPerformFullIdle => state == PersonState.Idle;

        public virtual bool CanLeaveRoom => state is PersonState.Idle or PersonState.Entering or PersonState.InQueue or PersonState.ExerciseComplete || state == PersonState.Refused;

        public virtual bool CanSpawnOutsideOfRoom => state is PersonState.InQueue or PersonState.Leaving;

        public virtual IdleSettingsBalance idleSettings
        {
            // The lookup walks up from the concrete type through its base types by class name, so
            // a subclass without its own entry inherits its parent's idle settings. The result is
            // null if no class in the chain has an entry.
            get
            {
                var type = GetType();
                do
                {
                    if (DataTables.instance.balanceData.Characters.IdleSettings.TryGetValue(type.Name, out var value))
                    {
                        return value;
                    }

                    type = type.BaseType;
                } while (type != null && type != typeof(object));

                return null;
            }
        }

        #region ISkippable implementation

        public virtual ISkippable Skippable => state == PersonState.Workout ? this : null;

        public SkipMode SkipMode
        {
            get
            {
                // Skipping is offered only during an active workout that has a real end time still
                // in the future. Pending, finished or unset exercises are always Disabled.
                if (state == PersonState.Workout && exerciseEndTime != DateTime.MinValue && exerciseEndTime - DateTime.UtcNow > TimeSpan.Zero)
                {
                    switch (workoutExercise.interruptType)
                    {
                        case Exercise.InterruptType.Uninterruptable:
                            return SkipMode.Disabled;
                        case Exercise.InterruptType.ForBucksNoFree:
                        case Exercise.InterruptType.ForBucks:
                            // Both paid types ask the skip strategy. They differ only in the
                            // settings object that SkipSettings returns.
                            return SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);
                        case Exercise.InterruptType.ForFree:
                            return SkipMode.CostOrFree;
                    }
                }
                return SkipMode.Disabled;
            }
        }

        public ISkipSettings SkipSettings
        {
            get
            {
                // Custom settings set through the setter override every state check, even when no
                // workout is running.
                if (customSkipSettings != null)
                {
                    return customSkipSettings;
                }
                if (state == PersonState.Workout && exerciseEndTime != DateTime.MinValue && exerciseEndTime - DateTime.UtcNow > TimeSpan.Zero)
                {
                    switch (workoutExercise.interruptType)
                    {
                        case Exercise.InterruptType.Uninterruptable:
                            return DisabledSkipSettings.Instance;
                        case Exercise.InterruptType.ForBucks:
                            return PersonManager.ExerciseSkipSettings;
                        case Exercise.InterruptType.ForBucksNoFree:
                            return PersonManager.ExerciseSkipSettingsNoFree;
                        case Exercise.InterruptType.ForFree:
                            return PersonManager.ExerciseSkipSettings;
                    }
                }
                return DisabledSkipSettings.Instance;
            }
            set
            {
                customSkipSettings = value;
            }
        }

        public string SkipContextTag => state == PersonState.Workout ? "Exercise" : null;

        public DateTime EndTime => exerciseEndTime;

        /// <summary>
        /// Open-ended exercises report float.MaxValue as their total, matching the sentinel set by
        /// SetExerciseTimes.
        /// </summary>
        public float TotalTime => exerciseEndTime == DateTime.MaxValue ? float.MaxValue : exerciseTotalTime;

        public float TimeLeft
        {
            get
            {
                if (state == PersonState.Workout && exerciseEndTime != DateTime.MinValue)
                {
                    if (exerciseEndTime == DateTime.MaxValue)
                        return float.MaxValue;
                    // Uninterruptable exercises and exercises already past their end report 0
                    // left. An open-ended exercise reports float.MaxValue.
                    return workoutExercise.interruptType == Exercise.InterruptType.Uninterruptable || exerciseEndTime - DateTime.UtcNow <= TimeSpan.Zero ? 0 : (float)(exerciseEndTime - DateTime.UtcNow).TotalSeconds;
                }
                return 0;
            }
        }

        public ItemPrice SkipCost
        {
            get
            {
                // An open-ended exercise has no cost because its time left is unbounded. Free and
                // uninterruptable exercises return null, meaning there is no price.
                if (data.state == PersonState.Workout && data.exerciseEndTime != DateTime.MinValue && data.exerciseEndTime != DateTime.MaxValue && data.exerciseEndTime - DateTime.UtcNow > TimeSpan.Zero)
                {
                    if (workoutExercise.interruptType == Exercise.InterruptType.Uninterruptable || workoutExercise.interruptType == Exercise.InterruptType.ForFree)
                    {
                        return null;
                    }
                    return SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);
                }
                return null;
            }
        }

        private ISkipSettings customSkipSettings;

        #endregion

        private ICharacterActor view;

        protected void UpdateActor(ICharacterActor actor)
        {
            view = actor;
        }

        /// <summary>
        /// This is a lazy cache of every concrete Person subclass in this assembly. The reflection
        /// scan runs once, and subclasses in other assemblies are never found.
        /// </summary>
        private static Type[] personTypes
        {
            get
            {
                if (personTypesCache == null)
                {
                    var thisType = typeof(Person);
                    personTypesCache = thisType.Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && thisType.IsAssignableFrom(t)).ToArray();
                }
                return personTypesCache;
            }
        }

        public ICharacterActor GetActor()
        {
            return view;
        }

        protected Person(PersonData personData)
        {
            data = personData;
            followingPersonId = PersonData.InvalidId;
        }

        // Constructor for convert person from one person to another
        protected Person(PersonData personData, Person convertFrom)
        {
            data = personData;
            followingPersonId = PersonData.InvalidId;
            task = convertFrom.task;
            convertFrom.task = null;
            task?.AssignPerson(this);
        }

        [PostConstruct]
        void Init()
        {
            // The spawn time is reset to now at injection, including for persons restored from
            // data.
            data.spawnTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Each concrete subclass may declare a public static Instantiate(PersonData, bool) method.
        /// The first one that returns a non-null Person wins, so subclasses should return null for
        /// data they do not handle. A null argument gives null, and unmatched data throws.
        /// </summary>
        public static Person InstantiateFromData(PersonData personData)
        {
            if (personData != null)
            {
                var baseType = typeof(Person);
                foreach (var type in personTypes)
                {
                    if (type != baseType)
                    {
                        // DeclaredOnly stops a subclass from matching through an Instantiate
                        // method inherited from its parent.
                        var method = type.GetMethod(
                                instantiateMethodName,
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly,
                                null,
                                instantiateMethodParameterTypes,
                                null);

                        if (method != null)
                        {
                            var person = method.Invoke(null, new object[] { personData, true }) as Person;
                            if (person != null)
                                return person;
                        }
                    }
                }

                var passedParameterTypeNames = instantiateMethodParameterTypes.Select(x => x.Name).ToArray();
                throw new PersonInstantiateException($"Failed to instantiate Person for a person data of type '{personData.GetType().Name}'. There's no Person class who accepted this data type or there's no static '{instantiateMethodName}' method with a compatible signature ({string.Join(", ", passedParameterTypeNames)}). All available Person classes: {string.Join(", ", personTypes.Select(x => x.Name))}.");
            }
            return null;
        }

        /// <summary>
        /// With an existing task, the request is passed to that task, which decides whether to
        /// replace it. Otherwise the new task is kept only if Start succeeds. The return value
        /// tells whether a task is now present.
        /// </summary>
        public bool SetTask(Task newTask)
        {
            if (task != null)
            {
                return task.SetTask(this, newTask);
            }
            else
            {
                newTask.AssignPerson(this);
                if (newTask.Start())
                {
                    task = newTask;
                }
                return task != null;
            }
        }

        /// <summary>
        /// Unlike SetTask, the new task is kept even if Start fails.
        /// </summary>
        public void AddTask(Task newTask)
        {
            if (task != null)
            {
                task.AddTask(this, newTask);
            }
            else
            {
                task = newTask;
                newTask.AssignPerson(this);
                newTask.Start();
            }
        }

        public void UpdateTask(float dt)
        {
            task?.Update(dt);
        }

        /// <summary>
        /// This restarts the current task chain from scratch instead of discarding it.
        /// </summary>
        public void ResetTasks()
        {
            if (task != null)
            {
                task.Abort();
                task.Start();
            }
        }

        public T FindTask<T>(bool recursive = true) where T : Task
        {
            return task?.FindTask<T>(recursive);
        }

        public void OnCreated(IPresentationCharacterManager presenter, string spawnZoneName = null)
        {
            var destination = new ZoneDestination(spawnZoneName ?? spawnRoomZoneName);
            view = presenter.CreateCharacterRequest(this, destination);

            // notify signal
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Send(this, false, destination);
        }

        public void OnRestored(IPresentationCharacterManager presenter)
        {
            var roomSize = RoomManager.Get(roomType).CurrentSize;
            // Queued persons are always placed through the fallback, at their queue slot. Others
            // keep their saved coordinates only when they are inside the current room bounds, or
            // when their state allows standing outside the room.
            if (state != PersonState.InQueue && (CanSpawnOutsideOfRoom || position.IsInConstraints(roomSize)))
            {
                var destination = new CoordinatesDestination(position, heading);
                view = presenter.CreateCharacterRequest(this, destination);
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Send(this, true, new CoordinatesDestination(position, heading));
            }
            else
            {
                if (state != PersonState.InQueue)
                    Debug.LogWarning($"Spawn coordinates ({position}) are outside of room '{roomName}' (Room size: {roomSize}, State: {state}), trying fallback destination.");

                var fallbackDestination = GetFallbackDestination();
                view = presenter.CreateCharacterRequest(this, fallbackDestination);
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Send(this, true, fallbackDestination);
            }
        }

        public void UpdatePosition(RoomCoordinates position, float heading)
        {
            // The check uses an epsilon so that float noise in the heading does not count as
            // movement.
            if (data.position != position || Math.Abs(data.heading - heading) > UnityEngine.Mathf.Epsilon)
            {
                data.position = position;
                data.heading = heading;
            }
        }

        public void Kill()
        {
            ChangeState(PersonState.Sentenced);
        }

        public void Follow(int id, MovementSettings movementSettings = null)
        {
            followingPersonId = id;
            followMovementSettings = movementSettings;
        }

        /// <summary>
        /// This replays an exercise that began while the player was offline. It is valid only
        /// before the game starts, and only if startDate is earlier than loadTimeUTC. It schedules,
        /// starts and, if the end time is already past, ends the exercise in one call.
        /// </summary>
        public bool DoOfflineExercise(
            out bool refusedToEnd,
            Equipment equipment,
            Exercise exercise,
            DateTime startDate,
            DateTime loadTimeUTC,
            ExerciseInitiator initiator,
            TimeSpan? customDuration = null
        )
        {
            refusedToEnd = false;

            // The offline APIs rely on load-time ordering. They refuse once the game loop has
            // started.
            if (Game.HasStarted)
            {
                Debug.LogErrorFormat("Cannot use Person's 'offline' APIs when game is already running.");
                return false;
            }

            if (startDate >= loadTimeUTC)
            {
                Debug.LogErrorFormat("Start date is past Load Time date, cannot use this API.");
                return false;
            }

            var duration = customDuration ?? exercise.duration;

            // ExerciseComplete is accepted here as well as Idle, so a chain of offline exercises
            // can follow on from one another.
            if ((state == PersonState.Idle || state == PersonState.ExerciseComplete) && equipment.SchedulePendingExercise(false))
            {
                data.workoutEquipmentId = equipment.id;
                data.workoutExercise = exercise;
                data.exerciseInitiator = initiator;
                SetExerciseTimes(startDate, duration);
                ChangeState(PersonState.WorkoutPending);

                StaticEvent<CharacterSchedulePendingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan>.Send(this, equipment, exercise, initiator, duration);

                var speed = CalculateExerciseAnimationSpeed();
                if (equipment.StartPendingExercise(this, speed, exercise))
                {
                    // The end time comes from startDate, not from now. Example: a start 300 s
                    // before load with 120 s duration ends 180 s before load, so the exercise
                    // finishes at once.
                    var hasEnded = data.exerciseEndTime < loadTimeUTC;
                    var flags = ExerciseFlags.StartsInOffline;
                    if (hasEnded)
                        flags |= ExerciseFlags.EndsInOffline;

                    ChangeState(PersonState.Workout);
                    StaticEvent<CharacterStartExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Send(this, equipment, data.workoutExercise, data.exerciseInitiator, duration, flags, speed);
                    if (hasEnded)
                    {
                        // If the end is refused, or ending fails, control reaches the error log
                        // below and returns false. refusedToEnd still reports the refusal.
                        if (TryToEndExercise(out refusedToEnd, flags))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        SetTask(new TaskExercise(this, equipment, DateTime));
                        return true;
                    }
                }
            }

            Debug.LogErrorFormat("Failed to do offline exercise. Wrong state or workout equipment refused request. Person id: {0}, State: {1}, Exercise id: {2}, Equipment id: {3}.", id, state, exercise.id, equipment.id);

            return false;
        }

        public bool SchedulePendingExercise(Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan? customDuration = null)
        {
            if (data.state == PersonState.Idle && equipment.SchedulePendingExercise(false))
            {
                var duration = customDuration ?? exercise.duration;
                data.workoutEquipmentId = equipment.id;
                data.workoutExercise = exercise;
                data.exerciseInitiator = initiator;
                SetExerciseTimes(DateTime.UtcNow, duration);
                ChangeState(PersonState.WorkoutPending);

                StaticEvent<CharacterSchedulePendingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan>.Send(this, equipment, exercise, initiator, duration);

                return true;
            }

            Debug.LogErrorFormat("Failed to schedule pending exercise. Wrong state or workout equipment refused request. Person id: {0}, State: {1}, Exercise id: {2}, Equipment id: {3}.", id, state, exercise.id, equipment.id);

            return false;
        }

        public void StartExercise(TimeSpan? customDuration = null)
        {
            var speed = CalculateExerciseAnimationSpeed();
            // The person must be WorkoutPending and the equipment must accept the start. The timer
            // restarts from now, so time spent pending is not counted.
            if (data.state == PersonState.WorkoutPending && EquipmentManager.Equipments.TryGetValue(data.workoutEquipmentId, out var equipment) && equipment.StartPendingExercise(this, speed, workoutExercise))
            {
                var duration = customDuration ?? data.workoutExercise.duration;
                SetExerciseTimes(DateTime.UtcNow, duration);
                ChangeState(PersonState.Workout);

                // Before the game starts this is a restore, so the event is flagged Restored.
                StaticEvent<CharacterStartExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>.Send(this, equipment, data.workoutExercise, data.exerciseInitiator, duration, Game.HasStarted ? ExerciseFlags.None : ExerciseFlags.Restored, speed);
            }
            else
            {
                Debug.LogErrorFormat("Failed to start pending exercise. Wrong state or workout equipment id or its state. Person id: {0}, State: {1}, Equipment id: {2}.", id, state, data.workoutEquipmentId);
            }
        }

        public bool SwitchExercise(Exercise exercise, TimeSpan? customDuration)
        {
            var speed = CalculateExerciseAnimationSpeed();
            if ((data.state == PersonState.WorkoutPending || data.state == PersonState.Workout)
                && EquipmentManager.Equipments.TryGetValue(data.workoutEquipmentId, out var equipment)
                && equipment.SwitchExercise(exercise, speed))
            {
                data.workoutExercise = exercise;
                // A pending exercise always gets new times. A running one keeps its end time
                // unless a custom duration is given.
                if (data.state == PersonState.WorkoutPending)
                {
                    var duration = customDuration ?? exercise.duration;
                    SetExerciseTimes(DateTime.UtcNow, duration);
                    StaticEvent<CharacterSwitchPendingExerciseEvent.Delegate, Person, Exercise, TimeSpan>.Send(this, exercise, duration);
                    return true;
                }
                if (data.state == PersonState.Workout)
                {
                    if (customDuration.HasValue)
                    {
                        SetExerciseTimes(DateTime.UtcNow, customDuration.Value);
                    }
                    StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Send(this, data.workoutExercise, speed);
                    return true;
                }
            }
            else
            {
                Debug.LogErrorFormat("Failed to switch exercise. Wrong state or workout equipment id or its state. Person id: {0}, State: {1}, Equipment id: {2}.", id, state, data.workoutEquipmentId);
            }

            return false;
        }

        public bool TryToEndExercise(out bool refused, ExerciseFlags flags)
        {
            if (state == PersonState.Workout || state == PersonState.WorkoutPending)
            {
                var equipment = workoutEquipment;
                if (equipment != null)
                {
                    var exercise = data.workoutExercise;
                    // A subclass can refuse to end. In that case the method still returns true,
                    // but refused is set and the workout stays untouched.
                    if (AboutToEndExercise(flags))
                    {
                        // The workout fields are cleared before the events fire, so listeners see
                        // the person as no longer training. The exercise and equipment are passed
                        // to them through local variables.
                        data.workoutEquipmentId = EquipmentData.InvalidId;
                        data.workoutExercise = null;
                        data.exerciseTotalTime = 0;
                        data.exerciseEndTime = DateTime.MinValue;

                        StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Send(this, equipment, exercise, data.exerciseInitiator, flags);

                        ChangeState(PersonState.ExerciseComplete);

                        StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Send(this, equipment, exercise, data.exerciseInitiator, flags);

                        // The equipment is released last, after both events, so listeners still
                        // see it as occupied.
                        equipment.EndExercise();

                        refused = false;
                        return true;
                    }
                    else
                    {
                        refused = true;
                        return true;
                    }
                }
            }
            Debug.LogErrorFormat("Failed to end exercise. Wrong state or workout equipment id or its state. Person id: {0}, State: {1}, Equipment id: {2}.", id, state, data.workoutEquipmentId);

            refused = false;
            return false;
        }

        public void ChangeExerciseDuration(TimeSpan newDuration)
        {
            // A negative duration is ignored. Zero makes the exercise open-ended.
            if (newDuration >= TimeSpan.Zero
                && (data.state == PersonState.WorkoutPending
                    || data.state == PersonState.Workout))
            {
                SetExerciseTimes(DateTime.UtcNow, newDuration);
            }
        }

        public bool CancelPendingExercise()
        {
            if (data.state == PersonState.WorkoutPending && EquipmentManager.Equipments.TryGetValue(data.workoutEquipmentId, out var equipment))
            {
                data.workoutEquipmentId = EquipmentData.InvalidId;
                data.workoutExercise = null;
                data.exerciseTotalTime = 0;
                data.exerciseEndTime = DateTime.MinValue;
                ChangeState(PersonState.Idle);
                equipment.CancelPendingExercise();

                StaticEvent<CharacterCancelPendingExerciseEvent.Delegate, Person, Equipment>.Send(this, equipment);
                return true;
            }
            Debug.LogErrorFormat("Failed to cancel pending exercise. Wrong state or workout equipment id or its state. Person id: {0}, State: {1}, Equipment id: {2}.", id, state, data.workoutEquipmentId);

            return false;
        }

        public virtual async System.Threading.Tasks.Task<SkipResult> TrySkipAsync(Logic.Common.SkipLogic.Settings.ISkipSettings customSettings)
        {
            if (data.state == PersonState.Workout && data.exerciseEndTime != DateTime.MinValue && data.exerciseEndTime - DateTime.UtcNow > TimeSpan.Zero)
            {
                if (workoutExercise.interruptType == Exercise.InterruptType.Uninterruptable)
                {
                    Debug.LogError($"Logic error: trying to skip uninterruptible exercise. Person id: {id}, Equipment id: {workoutEquipmentId}, Exercise id: {workoutExercise.id}.");
                    return SkipResult.Failed;
                }

                var currentSkipSettings = customSettings ?? SkipSettings;
                // The time left is captured before the await so that the strategy and the
                // reduction both see the same value, even though the real clock moves on while the
                // await is pending.
                var currentSkipTimeLeft = TimeLeft;
                // Free exercises skip without asking the strategy, so no cost or confirmation
                // applies to them.
                var tryResult = workoutExercise.interruptType == Exercise.InterruptType.ForFree
                    ? SkipResult.Skipped
                    : await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);
                switch (tryResult)
                {
                    case SkipResult.Failed:
                        Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                        return SkipResult.Failed;
                    case SkipResult.Skipped:
                        ExerciseSkipRequested.Dispatch(this);
                        break;
                    case SkipResult.TimeReduced:
                        // An open-ended exercise has no finite end, so it cannot be shortened.
                        // Subtracting from DateTime.MaxValue or float.MaxValue would give a
                        // meaningless value.
                        if (data.exerciseTotalTime >= float.MaxValue || data.exerciseEndTime == DateTime.MaxValue)
                        {
                            Debug.LogError($"Logic error: cannot reduce time for infinite exercise. Person id: {id}, Equipment id: {workoutEquipmentId}, Exercise id: {workoutExercise.id}.");
                            return SkipResult.Failed;
                        }
                        // The time removed is the skip ratio times the time left when the skip
                        // started, not when the await finishes. Example: a ratio of 0.25 with 120
                        // s left takes 30 s off both the total time and the end time.
                        var delta = currentSkipSettings.SkipRatio * currentSkipTimeLeft;
                        data.exerciseTotalTime -= delta;
                        data.exerciseEndTime -= TimeSpan.FromSeconds(delta);
                        break;
                }

                // Any change from a successful skip or time reduction is saved on this frame.
                SaveRequested.Dispatch(SaveType.OnThisFrame);
                return tryResult;
            }
            return SkipResult.Failed;
        }

        /// <summary>
        /// The exercise is shortened so that exactly goalDuration seconds remain, keeping the total
        /// time and the end time in step. Example: with 100 s left and a goal of 20, both move back
        /// by 80 s. A goal larger than the time left gives a negative value and lengthens the
        /// exercise.
        /// </summary>
        public void SpeedUpExercise(float goalDuration)
        {
            float toSkip = TimeLeft - goalDuration;
            data.exerciseTotalTime -= toSkip;
            // TimeSpan.FromSeconds and DateTime subtraction throw on NaN or out-of-range values,
            // for example when the time left is float.MaxValue for an open-ended exercise. The
            // exception is wrapped with the numbers that caused it.
            try
            {
                data.exerciseEndTime -= TimeSpan.FromSeconds(toSkip);
            }
            catch (Exception ex)
            {
                throw new AggregateException(
                    $"To skip has some strange value: toskip = {toSkip}, goalDuration = {goalDuration}, TimeLeft = {TimeLeft}", ex);
            }
            ExerciseSpeededUp.Dispatch(this, workoutEquipment);
        }

        /// <summary>
        /// When the game ends, the task chain is left intact so it can be saved with the data.
        /// Otherwise it is aborted first.
        /// </summary>
        public virtual PersonData Destroy(bool gameEnd = false)
        {
            if (!gameEnd)
            {
                if (task != null)
                {
                    task.Abort();
                    task = null;
                }
            }
            StaticEvent<CharacterDeathEvent.Delegate, int>.Send(id);
            PersonManager = null;

            return data;
        }

        public virtual void OnStateChanged(PersonState oldState, PersonState newState)
        {
            idleType = IdleType.Idle;
        }

        public virtual void OnPostCreate(EntranceMode entranceMode)
        {
            if (entranceMode != EntranceMode.NoMove)
                EnterOrQueue(entranceMode);
        }

        /// <summary>
        /// Persons saved mid-entry re-enter quickly. Persons saved while leaving are removed.
        /// Workouts are resolved against the offline time, and then the task chain catches up on
        /// the elapsed seconds.
        /// </summary>
        public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            switch (data.state)
            {
                case PersonState.Entering:
                    EnterRoom(EntranceMode.ImmediateEntranceFast);
                    break;
                case PersonState.Idle:
                    break;
                case PersonState.WorkoutPending:
                case PersonState.Workout:
                    ProcessOfflineExercisePostLoad(timePassedSinceSave, loadTimeUTC);
                    break;
                case PersonState.Leaving:
                    ChangeState(PersonState.Sentenced);
                    break;
                case PersonState.ExerciseComplete:
                    break;
                case PersonState.InQueue:
                    break;
            }

            task?.PostLoad((float)timePassedSinceSave.TotalSeconds);
        }

        public virtual void Quit()
        {
        }

        /// <summary>
        /// Nothing happens if the person is already in the target room.
        /// </summary>
        public virtual void OnConverted(RoomType newRoomName, EntranceMode entranceMode)
        {
            if (data.roomName != newRoomName)
            {
                ChangeState(PersonState.Entering);
                data.roomName = newRoomName;

                StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>.Send(this, newRoomName);
                EnterOrQueue(entranceMode);
            }
        }

        public virtual bool SelectRequest() => isSelectable;

        public virtual void OnSelected()
        {
            if (CanSetTask)
                ResetTasks();
        }

        public virtual void OnDeselected()
        {
        }

        /// <summary>
        /// The entrance task cannot be interrupted. After the walk to the lobby zone finishes, its
        /// update sets the state to Idle and announces the entry. A null mode keeps the TaskGoto
        /// default movement, and the Fast mode runs.
        /// </summary>
        public virtual void EnterRoom(EntranceMode? entranceMode = default, MovementSettings movementSettings = null)
        {
            ChangeState(PersonState.Entering);
            var gotoLobby = new TaskDelegate(new TaskDelegate.Settings
            {
                isInterruptable = _task => false,
                onUpdate = (task, dt) => {
                    ChangeState(PersonState.Idle);
                    StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(task.Person);
                    return Task.UpdateResult.Complete;
                }
            });
            gotoLobby.AddTask(this, entranceMode switch
            {
                EntranceMode.ImmediateEntranceFast => new TaskGoto(new ZoneDestination(lobbyRoomZoneName), movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom, MovementMode.Running, true),
                null => new TaskGoto(new ZoneDestination(lobbyRoomZoneName), movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom, true),
                _ => new TaskGoto(new ZoneDestination(lobbyRoomZoneName), movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom, MovementMode.Walking, true),
            });
            SetTask(gotoLobby);
        }

        /// <summary>
        /// An existing goto is redirected rather than replaced, so queue movement stays continuous.
        /// </summary>
        public virtual void MoveInQueue(string queueZoneName)
        {
            if (state == PersonState.InQueue)
            {
                var destination = new ZoneDestination(queueZoneName, roomType);
                var taskGoto = FindTask<TaskGoto>();
                if (taskGoto != null)
                {
                    taskGoto.UpdateDestination(destination);
                }
                else
                {
                    SetTask(new TaskGoto(destination, DataTables.instance.balanceData.Characters.Movement.MoveInQueue));
                }
            }
        }

        public bool MoveRequest(Destination destination)
        {
            if (CanSetTask)
            {
                var taskGoto = FindTask<TaskGoto>();
                if (taskGoto != null)
                {
                    taskGoto.UpdateDestination(destination);
                }
                else
                {
                    SetTask(new TaskGoto(destination, DataTables.instance.balanceData.Characters.Movement.Move));
                }
                return true;
            }
            return false;
        }

        public virtual bool KickRequest()
        {
            return false;
        }

        public virtual bool CanUseEquipment(Equipment equipment, int tier)
        {
            return false;
        }

        public virtual bool CanUseEquipment(Equipment equipment)
        {
            return false;
        }

        public virtual bool TryToUseEquipment(
            Equipment equipment,
            Exercise exercise,
            ExerciseInitiator initiator,
            TimeSpan? customDuration = null,
            MovementSettings customMovementSettings = null
        )
        {
            if (equipment == null)
            {
                Debug.LogError("Equipment is null!");
                return false;
            }

            if (exercise == null)
            {
                Debug.LogError("Exercise is null!");
                return false;
            }

            // The equipment must be usable and the person free to take a task. Only a tier refusal
            // raises the refused event.
            if (equipment.isUsable && CanSetTask)
            {
                if (CanUseEquipment(equipment, exercise.tier))
                {
                    // This leaves ExerciseComplete so the new exercise can start from Idle.
                    if (data.state == PersonState.ExerciseComplete)
                    {
                        ChangeState(PersonState.Idle);
                    }
                    var taskExercise = new TaskExercise(this, equipment, exercise, initiator, DateTime, customDuration, customMovementSettings);
                    SetTask(taskExercise);
                    PersonManager.DeselectCharacterIfSelectedRequest(id);
                    return true;
                }
                else
                {
                    StaticEvent<CharacterRefusedExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(this, equipment, exercise);
                }
            }
            return false;
        }

        public virtual QuestStage? GetQuestStage()
        {
            return null;
        }

        public virtual bool ClaimQuestRequest(bool forceClaim = false)
        {
            return false;
        }

        public virtual bool AboutToEndExercise(ExerciseFlags flags)
        {
            return true;
        }

        public virtual void NoNavMeshCondition(Person person)
        {
            Destination newDest = GetFallbackDestination();
            Debug.LogWarning($"Character stuck without NavMesh, teleporting to fallback destination. Room: '{roomName}', State: {state}, New destination: {newDest}.");
            StaticEvent<TeleportCharacterEvent.Delegate, Person, Destination>.Send(person, newDest);
        }

        protected void ChangeState(PersonState newState)
        {
            // Sentenced is terminal. Once a person is sentenced, every later ChangeState call is
            // ignored, including calls made from callbacks, so no event fires after it.
            if (state != newState && state != PersonState.Sentenced)
            {
                PersonState oldState = state;
                data.state = newState;

                // This holds the requested state so it can be compared after OnStateChanged runs.
                // If an override changes state again from inside that callback, the state-changed
                // event for this transition is not sent.
                var prevState = newState;

                OnStateChanged(oldState, state);

                if (prevState == data.state)
                    StaticEvent<CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Send(this, oldState, newState);

                if (state == PersonState.Sentenced)
                    StaticEvent<CharacterSentencedEvent.Delegate, Person>.Send(this);
            }
        }
        protected virtual void EnterRoomQueue(string roomNameQueueZone, bool run)
        {
            ChangeState(PersonState.InQueue);
            SetTask(new TaskGoto(new ZoneDestination(roomNameQueueZone, roomType), DataTables.instance.balanceData.Characters.Movement.MoveInQueue, run ? MovementMode.Running : MovementMode.Walking, false));
        }

        /// <summary>
        /// Leaving is a walk to the despawn zone followed by a kill task, appended to the current
        /// chain.
        /// </summary>
        protected virtual void LeaveRoom(bool kicked = false)
        {
            if (CanLeaveRoom)
            {
                ChangeState(PersonState.Leaving);

                StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Send(this, kicked);

                AddTask(new TaskGoto(new ZoneDestination(despawnRoomZoneName, roomType), DataTables.instance.balanceData.Characters.Movement.LeavingRoom, true));
                AddTask(new TaskKill());
            }
        }

        public virtual void DoSkipExercise()
        {
            PersonManager.DeselectCharacterIfSelectedRequest(id);
            ResetTasks();
        }

        protected virtual void SetName(string name)
        {
            data.name = name;

            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        /// <summary>
        /// GoToQueue falls back to a fast immediate entrance when no queue slot is available.
        /// </summary>
        private void EnterOrQueue(EntranceMode entranceMode)
        {
            //set movement if queue exists
            if (entranceMode == EntranceMode.GoToQueue &&
                RoomManager.GetPersonQueueCandidateZoneName(this, RoomManager.GetNumberOfPersonsInQueue(roomName),
                    out string queueZoneName, out bool run))
            {
                EnterRoomQueue(queueZoneName, run);
            }
            else
            {
                EnterRoom(entranceMode == EntranceMode.GoToQueue ? EntranceMode.ImmediateEntranceFast : entranceMode);
            }
        }

        /// <summary>
        /// A zero duration means an open-ended exercise: total time becomes float.MaxValue and the
        /// end time DateTime.MaxValue. Every other getter checks for these sentinels, so they must
        /// be set together. Example: start 10:00:00 with 90 s gives a total of 90 and an end of
        /// 10:01:30.
        /// </summary>
        private void SetExerciseTimes(DateTime startDate, TimeSpan duration)
        {
            data.exerciseTotalTime = duration == TimeSpan.Zero ? float.MaxValue : (float)duration.TotalSeconds;
            data.exerciseEndTime = duration == TimeSpan.Zero ? DateTime.MaxValue : startDate + duration;
        }

        private void ProcessOfflineExercisePostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            if (Game.HasStarted)
            {
                Debug.LogErrorFormat("Cannot use Person's 'offline' APIs when game is already running.");
            }

            else
            {
                // Older or partial saves can hold a non-positive total time. It is rebuilt from
                // the exercise duration, or failing that from the time still left, with a minimum
                // of 1 s so it never stays zero.
                if (data.exerciseTotalTime <= 0)
                {
                    data.exerciseTotalTime = data.workoutExercise != null
                        ? (float)data.workoutExercise.duration.TotalSeconds
                        : Math.Max(1, (float) (data.exerciseEndTime - loadTimeUTC).TotalSeconds);
                }

                if (state == PersonState.WorkoutPending || state == PersonState.Workout)
                {
                    // DateTime.MinValue means no exercise timing was saved. In that case, or when
                    // the equipment or exercise cannot be found or restarted, control falls
                    // through to AbortExercise and the person returns to Idle.
                    if (data.exerciseEndTime != DateTime.MinValue)
                    {
                        if (data.workoutExercise != null
                            && data.workoutEquipmentId != EquipmentData.InvalidId
                            && EquipmentManager.Equipments.TryGetValue(data.workoutEquipmentId, out var equipment))
                        {
                            var speed = CalculateExerciseAnimationSpeed();
                            // The equipment is restarted before the state becomes Workout, so the
                            // equipment and the person agree on the exercise. A pending exercise
                            // is promoted to a running one here as well.
                            if (equipment.StartPendingExercise(this, speed, data.workoutExercise))
                            {
                                ChangeState(PersonState.Workout);

                                // Restored marks an exercise resumed from a save. EndsInOffline is
                                // added when the saved end time already passed before loading.
                                var flags = ExerciseFlags.Restored;
                                if (data.exerciseEndTime < loadTimeUTC)
                                    flags |= ExerciseFlags.EndsInOffline;

                                StaticEvent <
                                    CharacterStartExerciseEvent.Delegate,
                                    Person,
                                    Equipment,
                                    Exercise,
                                    ExerciseInitiator,
                                    TimeSpan,
                                    ExerciseFlags,
                                    float
                                >.Send(
                                    this,
                                    equipment,
                                    data.workoutExercise,
                                    data.exerciseInitiator,
                                    data.exerciseTotalTime >= float.MaxValue
                                        ? TimeSpan.MaxValue
                                        : TimeSpan.FromSeconds(data.exerciseTotalTime),
                                    flags,
                                    speed
                                );

                                // The exercise task is attached even when the exercise is ended at
                                // once below. ResetTasks then restarts it only if the end was not
                                // refused.
                                SetTask(new TaskExercise(this, equipment, DateTime));

                                if ((flags & ExerciseFlags.EndsInOffline) != 0)
                                {
                                    // If TryToEndExercise fails outright, control falls through to
                                    // AbortExercise so the person is not left in Workout.
                                    if (TryToEndExercise(out var refused, flags))
                                    {
                                        if (!refused)
                                        {
                                            ResetTasks();
                                        }
                                        return;
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                    AbortExercise();
                }
                else
                {
                    Debug.LogErrorFormat("Trying to end exercise for person {0} ({1}) when he at wrong state: {2}.", id, name, state);
                }
            }
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// The speed is a random multiplier within the balance range, clamped above zero so the
        /// animation never stops or runs backwards.
        /// </summary>
        private float CalculateExerciseAnimationSpeed()
        {
            return Math.Max(
                Mathf.Epsilon,
                Random.Range(
                    DataTables.instance.balanceData.Characters.exerciseSpeedMultiplierMin,
                    DataTables.instance.balanceData.Characters.exerciseSpeedMultiplierMax
                )
            );
        }

        private void AbortExercise()
        {
            if (data.state == PersonState.WorkoutPending || data.state == PersonState.Workout)
            {
                if (data.workoutEquipmentId != EquipmentData.InvalidId
                    && EquipmentManager.Equipments.TryGetValue(data.workoutEquipmentId, out var equipment))
                {
                    equipment.AbortExercise();
                }

                data.workoutEquipmentId = EquipmentData.InvalidId;
                data.workoutExercise = null;
                data.exerciseTotalTime = 0;
                data.exerciseEndTime = DateTime.MinValue;
                ChangeState(PersonState.Idle);
            }
        }

        /// <summary>
        /// Queued persons return to their queue slot if they still have one, and otherwise to the
        /// spawn zone. All other states go to the lobby.
        /// </summary>
        Destination GetFallbackDestination()
        {
            switch (state)
            {
                case PersonState.Entering:
                case PersonState.Leaving:
                    return new ZoneDestination(lobbyRoomZoneName);
                case PersonState.InQueue:
                {
                    int index = RoomManager.GetQueueIndex(this);
                    if (index >= 0 && RoomManager.GetPersonQueueCandidateZoneName(this, index,
                        out string zoneName, out _))
                    {
                        return new ZoneDestination(zoneName, roomType);
                    }

                    return new ZoneDestination(spawnRoomZoneName);
                }
            }

            return new ZoneDestination(lobbyRoomZoneName);
        }
    }
}
