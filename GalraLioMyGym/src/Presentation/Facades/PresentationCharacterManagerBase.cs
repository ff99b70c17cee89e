/*
 * Keeps the scene actors for people in a dictionary keyed by person id and turns requests from the
 * logic layer into calls on those actors: create, destroy, move, teleport, room transfer,
 * exercise, emote and look-at. Creation picks the first setup entry whose type key matches the
 * person's appearance and type name, instantiates its prefab, hooks the position and click
 * callbacks, and registers the actor. Room activation and deactivation events refresh the display
 * mode of actors in that room. Most handlers end by calling the virtual UpdateOverheadUi hook and
 * raising the matching event. Awake must run before any creation, because it builds the runtime
 * setup array that lookups index into.
 */
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.DestinationConverters;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

using System;
using System.Collections;
using System.Collections.Generic;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Presentation.Providers;


namespace GalraLio.MyGym.Presentation.Facades
{
    public abstract class PresentationCharacterManagerBase : BasePresenter<IPresentationCharacterManager, ILogicPersonManager>,
        IPresentationCharacterManager, ICharacterInteractionProvider, ICharacterActorSharedDataProvider, IActorsProvider
    {
        /// <summary>
        /// Trim removes these characters only from the ends of a name, so a quoted name loses its
        /// outer quotes while any quotes inside it stay.
        /// </summary>
        private static readonly char[] NameTrimChars = {'"', '\'', '{', '}', '(', ')'};
        /// <summary>
        /// For id 7 and name Ann this gives the GameObject name "C:7 Ann".
        /// </summary>
        private static readonly string nameFormatString = "C:{0} {1}";
        /// <summary>
        /// Built in Awake. FindRuntimeCharacterSetupData returns element i here when entry i of the
        /// serialized array matches, so both arrays must keep the same order and length.
        /// </summary>
        private RuntimeCharacterSetupData[] runtimeCharacterSetupData;

        #region Actor customization

        /// <summary>
        /// Passed to every actor's Init. It also supplies the material policy name for portraits.
        /// </summary>
        [Header("Actor customization")]
        [SerializeField, FormerlySerializedAs("actorSettings")]
        public CharacterActorSettings ActorSettings;

        /// <summary>
        /// Resolves a destination to a world point in GetWorldPositionForDestination, which the
        /// teleport path uses.
        /// </summary>
        [Inject]
        public IWorldPositionGetter WorldPositionGetter { private get; set; }

        /// <summary>
        /// Used only by PersonLookAtRequest to turn a look-at destination into a position for a
        /// given actor.
        /// </summary>
        [Inject]
        public ILookAtPositionGetter LookAtPositionGetter { private get; set; }

        /// <summary>
        /// Gives the spawn position and rotation. Any exception it throws sends
        /// CreateCharacterRequest to its entrance fallback.
        /// </summary>
        [Inject]
        public ISpawnPositionGetter SpawnPositionGetter { private get; set; }

        #endregion //Actor customization

        #region Characters setup data

        /// <summary>
        /// The entries are scanned in order and the first match wins, so an earlier entry takes
        /// priority over a later one that would also match.
        /// </summary>
        [FormerlySerializedAs("charactersSetupDataSet")]
        [Header("Characters setup settings"), SerializeField]
        protected CharactersSetupDataSet CharactersSetupDataSet;

        #endregion //Characters setup data

        #region Overhead UI

        [Header("Overhead UI")]
        [SerializeField, FormerlySerializedAs("characterOverheadIconPrefab")]
        protected SingleActionIcon CharacterOverheadIconPrefab;
        [SerializeField, FormerlySerializedAs("characterOverheadAnimatedIconPrefab")]
        protected SingleActionAnimatedIcon CharacterOverheadAnimatedIconPrefab;
        [SerializeField, FormerlySerializedAs("characterOverheadFadingIconPrefab")]
        protected AnimatedActionIcon CharacterOverheadFadingIconPrefab;

        [SerializeField, FormerlySerializedAs("characterOverheadIconWithRewardMultiplierPrefab")]
        protected SingleActionIconWithRewardMultiplier CharacterOverheadIconWithRewardMultiplierPrefab;

        /// <summary>
        /// The only prefab in this region that this class uses itself: it builds the timed phrase
        /// bubble for visitors who leave.
        /// </summary>
        [SerializeField, FormerlySerializedAs("hintTextIconPrefab")]
        protected HintTextIcon HintTextIconPrefab;
        
        [FormerlySerializedAs("charTrainClientOverheadIconPrefab")] [SerializeField]
        protected SingleActionIcon CharTrainClientOverheadIconPrefab;

        #endregion //Overhead UI

        /// <summary>
        /// Looked up on the main camera in Awake. It is left for subclasses and not read here.
        /// </summary>
        protected CameraController CameraController;

        /// <summary>
        /// The base returns no cursor for any type. Subclasses can override this.
        /// </summary>
        public virtual GameObject GetCursorObject(CharacterCursorType type) => null;

        /// <summary>
        /// Calculate a char's world position from the provided destination
        /// </summary>
        /// <param name="forPerson">calculate the destination position for this person</param>
        /// <param name="destination">destination</param>
        /// <param name="worldPosition">the character's world position</param>
        /// <returns>true if the worldPosition is of a valid world position</returns>
        public bool GetWorldPositionForDestination(IPersonView forPerson, Destination destination, out Vector3 worldPosition)
        {
            worldPosition = WorldPositionGetter.GetWorldPositionOf(destination, forPerson);
            // Returns true on every call, so TeleportCharacterRequest always teleports to whatever
            // position the getter gives.
            return true;
        }

        /// <summary>
        /// Selection events fire through the protected Send methods. onCharacterCreated fires after
        /// an actor is registered, onCharacterRemoved after it is destroyed, and the exercise
        /// events fire from the exercise requests.
        /// </summary>
        public event OnCharacterSelected  onCharacterSelected;
        public event OnCharacterDeselected  onCharacterDeselected;
        public event OnCharacterCreated onCharacterCreated;
        public event OnCharacterRemoved onCharacterRemoved;
        public event OnStartExercise onStartExercise;
        public event OnSwitchExercise onSwitchExercise;
        public event OnEndExercise onEndExercise;   
        
        /// <summary>
        /// Forwards the selected id from the logic layer rather than storing a copy.
        /// </summary>
        int ICharacterInteractionProvider.selectedCharacterId => logic.selectedCharacterId;

        public virtual void KickVisitor(int id) { }

        public virtual void ClaimQuest(int id) { }

        /// <summary>
        /// InvalidId short-circuits to null without a lookup. Ids that are not registered also give
        /// null.
        /// </summary>
        public ICharacterActor GetCharacterActorBy(int id) => id == PersonData.InvalidId ? null : Actors.TryGetValue(id, out var value)? value : null;

        /// <summary>
        /// The base refuses every selection. Subclasses supply the real behavior.
        /// </summary>
        public virtual bool SelectCharacter(int id)
        {
            return false;
        }
        
        public virtual void DeselectCharacter(int id) {}

        CharacterPortrait ICharacterInteractionProvider.GetPortrait(PersonAppearance appearance, string typeName)
        {
            // If no setup entry matches, setupData is null and the null-conditional call returns
            // null instead of a portrait. The portrait is created under this object's transform.
            RuntimeCharacterSetupData setupData = FindRuntimeCharacterSetupData(appearance, typeName);
            return setupData?.CreatePortrait(transform, appearance, ActorSettings.portraitMaterialPolicyName);
        }

        public void UpdateOverheadUi(int actorId)
        {
            // Unknown ids log a warning instead of throwing. This path is used by delayed
            // refreshes, and the actor may be gone by the time one runs.
            if (Actors.TryGetValue(actorId, out var actor))
                UpdateOverheadUi(actor);
            else
                Debug.LogWarning(string.Format("there is no such actor {0}", actorId));
        }

        public ICharacterActor CreateCharacterRequest(Person person, Destination spawnDestination)
        {
            var id = person.id;
            // Creates an actor only for an id not yet registered. A duplicate request returns null
            // and leaves the existing actor as it was.
            if (!Actors.ContainsKey(id))
            {
                // work with specified destination
                var room = clubInteractionProvider.GetRoom(person.roomName);
                // An exception from the spawn calculation or from the first creation falls through
                // to the catch. The catch retries at the room's zero coordinates, mapped through
                // the coords mapper and the room object's transform, with identity rotation.
                try
                {
                    CalculateSpawnDestinationCoordinates(spawnDestination, room, out var worldPos, out var rotation);
                    return DoCreateCharacter(person, room, worldPos, rotation);
                }
                catch (Exception)
                {
                    UnityEngine.Debug.LogError("Failed to create character at specified destination.");
                    // now, use entrance
                    return DoCreateCharacter(person, room, 
                        room.RoomConductor.roomObject.transform.TransformPoint(room.RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(RoomCoordinates.Zero)), Quaternion.identity);
                }
            }

            // Reached only when an actor with this id already exists.
            return null;
        }

        public virtual void DestroyCharacterRequest(int id)
        {
            // The actor is destroyed, removed and unhooked before listeners hear of it, so
            // handlers of onCharacterRemoved no longer find it. Unknown ids are ignored.
            if (Actors.TryGetValue(id, out var actor))
            {
                actor.Destroy();
                Actors.Remove(id);
                actor.onCharacterActorPositionUpdated -= OnCharacterActorPositionUpdated;

                onCharacterRemoved?.Invoke(id);
            }
        }

        public virtual void MoveCharacterRequest(int id, Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onComplete)
        {
            // On an unknown id the error is logged and onComplete is not invoked.
            // PersonLookAtRequest behaves differently and does invoke its callback.
            if(Actors.TryGetValue(id, out var actor))
            {
                actor.Move(destination, movementSettingsInfo, onComplete);
            }
            else
            {
                Debug.LogErrorFormat("Character actor with id {0} not found! Cannot move to destination.", id);
            }
        }
        
        public virtual void StopCharacterRequest(int id)
        {
            // Unknown ids are ignored without a log.
            if(Actors.TryGetValue(id, out var actor))
            {
                actor.StopMovement();
            }
        }

        public virtual void TeleportCharacterRequest(int id, Destination destination)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                // The world position is worked out per actor, because the getter receives the
                // actor as the person the destination is measured for.
                if(GetWorldPositionForDestination(actor, destination, out var position))
                    actor.TeleportTo(position);
            }
            else
            {
                Debug.LogErrorFormat("Character actor with id {0} not found! Cannot move to destination.", id);
            }
        }
        
        public virtual void ChangeCharacterMovementModeRequest(int id, MovementMode mode)
        {
            if(Actors.TryGetValue(id, out var actor))
            {
                actor.ChangeMovementMode(mode);
            }
        }
        
        public virtual void TransferCharacterRequest(int id, Data.Room.RoomType newRoomName)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                // The enum value's name is used as the room key, so it has to equal the name the
                // club provider registers the room under.
                var room = clubInteractionProvider.GetRoom(newRoomName.ToString());
                actor.TransferToRoom(room.RoomConductor);

                // The new room's display mode is applied right after the transfer, so the actor
                // matches its new room whether or not that room is active.
                actor.SetDisplayMode(room.ActorsDisplayMode);

                UpdateOverheadUi(actor);
            }
        }

        public virtual void StartExerciseRequest(int id, int equipmentId, int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                // The exercise is queued on the actor rather than started at once. The overhead
                // icon refresh and the start event follow straight away in the same call.
                actor.QueueEquipmentExercise(
                    equipmentId,
                    equipmentInteractionProvider,
                    exerciseTier,
                    exerciseAnimation,
                    initiator,
                    duration,
                    flags,
                    speed
                );
                UpdateOverheadUi(actor);

                SendStartExerciseEvent(actor.personInfo, equipmentId, exerciseAnimation, initiator, duration, flags, speed);
            }
        }

        public virtual void SwitchExerciseRequest(int id, int exerciseTier, int exerciseAnimation, float speed)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                actor.QueueSwitchEquipmentExercise(equipmentInteractionProvider, exerciseTier, exerciseAnimation, speed);
                // The current icon is removed at once. The rebuild is scheduled through
                // DelayedInvoke with a delay of 0 instead of being called directly, and
                // onSwitchExercise fires before that rebuild runs.
                actor.RemoveOverheadUIIcon();
                DelayedInvoke(() => UpdateOverheadUi(id), 0f);
                onSwitchExercise?.Invoke(actor.personInfo, exerciseAnimation, speed);
            }
        }

        public virtual void EndExerciseRequest(int id, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                actor.QueueEquipmentExerciseEnd(equipmentId,
                    equipmentInteractionProvider,
                    flags
                );

                // The quest stage decides the follow-up emote. A stage of null queues no emote.
                var questStage = logic.GetQuestStage(id);
                
                if (questStage.HasValue)
                {
                    if (questStage.Value == QuestStage.InProgress)
                    {
                        // autoselect the client if the player skipped the exercise while the quest is in progress
                        if ((flags & ExerciseFlags.Skipped) != 0)
                            logic.SelectCharacterRequest(id);
                        actor.QueuePlayEmoteAnimation(AnimationSocial.SocialWait);
                    }
                    else if (questStage.Value == QuestStage.Completed)
                    {
                        // A loop count of -1 with camera-facing rotation is passed for the
                        // completed-quest emote. The same call appears in the state handler and in
                        // creation.
                        actor.QueuePlayEmoteAnimation(AnimationSocial.SocialQuest, -1, true);
                    }
                }
                
                UpdateOverheadUi(actor);

                SendEndExerciseEvent(actor.personInfo, equipmentId, exercise, initiator, flags);
            }
        }

        public virtual void PlayEmoteAnimationRequest(int id, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                actor.QueuePlayEmoteAnimation(animationId, loopCount, rotateTowardsCamera, onComplete);
            }
        }

        public virtual void PersonLookAtRequest(int id, Destination lookAtDestination, Action onComplete)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                var lookAtPosition = LookAtPositionGetter.GetLookAtPositionFor(lookAtDestination, actor);
                actor.QueueLookAt(lookAtPosition, onComplete);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("Character actor with id {0} not found! Cannot look at destination.", id);
                // The callback still runs on a missing actor, so callers chaining on it are not
                // left waiting.
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Holds each actor from its registration in DoCreateCharacter until
        /// DestroyCharacterRequest removes it. Every request handler looks its actor up here.
        /// </summary>
        protected readonly Dictionary<int, ICharacterActor> Actors = new Dictionary<int, ICharacterActor>();

        protected override void Awake()
        {
            base.Awake();

            // Must happen before any creation or portrait request, since both read this array by
            // index.
            runtimeCharacterSetupData = CharacterSetupDataExctractor.ToRuntimeFrom(CharactersSetupDataSet.charactersSetupData);

            CameraController = Camera.main.GetComponent<CameraController>();

            // Room events are subscribed only when a provider is present. OnDestroy removes them
            // under the same check.
            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            }
        }

        protected override void Start()
        {
            base.Start();

            // Binding happens in Start, so the provider can be resolved only after this object has
            // started.
            Binder.Bind<IActorsProvider>().ToValue(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
            }
        }
        
        public void OnCharacterStateChangedEvent(int id, PersonState oldState, PersonState newState)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                // Trainers react only to entering or leaving Refused: leaving removes the icon and
                // entering refreshes it. Every other trainer transition returns without doing
                // anything.
                if (actor.personInfo is IPersonTrainerInfo)
                {
                    if (oldState == PersonState.Refused)
                        actor.RemoveOverheadUIIcon();
                    else if (newState == PersonState.Refused)
                        UpdateOverheadUi(actor);
                    return;
                }

                // For non-trainers only the switch to ExerciseComplete from a state other than
                // Workout is handled here. For example, Workout to ExerciseComplete does nothing
                // in this method.
                if (newState == PersonState.ExerciseComplete && oldState != PersonState.Workout)
                {
                    var questStage = logic.GetQuestStage(id);
                
                    if (questStage.HasValue)
                    {
                        if (questStage.Value == QuestStage.InProgress)
                            actor.QueuePlayEmoteAnimation(AnimationSocial.SocialWait);
                        else if (questStage.Value == QuestStage.Completed)
                            actor.QueuePlayEmoteAnimation(AnimationSocial.SocialQuest, -1, true);
                    }
                        
                    UpdateOverheadUi(actor);
                }
            }
        }

        internal void OnCharacterEnteredRoomEvent(int id)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                // Passes 1 to NewVisitor when the visitor's room is the active room and 0.25
                // otherwise.
                View.Sound.instance.NewVisitor(actor.personInfo.roomName == clubInteractionProvider.activeRoomName ? 1f : 0.25f);
                // The greeting wave plays once and turns the actor toward the camera.
                actor.QueuePlayEmoteAnimation(AnimationSocial.SocialWave, 1, true);

                UpdateOverheadUi(actor);

                // Trainers also get the OnTrainerEnter hook after the shared greeting and icon
                // refresh.
                if (actor.personInfo is IPersonTrainerInfo)
                    OnTrainerEnter(id);
            }
        }

        internal void OnCharacterLeavingRoomEvent(int id, bool kicked)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                // A visitor who is kicked just loses its icon. One who leaves by itself shows a
                // random phrase for 2.5 seconds. The integer Random.Range excludes its upper
                // bound, so the index runs from 0 to Length minus 1.
                if (actor.personInfo is IPersonVisitorInfo)
                {
                    if (kicked)
                    {
                        actor.RemoveOverheadUIIcon();
                    }
                    else
                    {
                        ShowHintOverheadUiIcon(actor, DataTables.instance.personsPhrases[UnityEngine.Random.Range(0, DataTables.instance.personsPhrases.Length)].phrase_text, 2.5f);
                    }
                }
                else
                {
                    // Non-visitors leaving a room get a normal icon refresh instead of a phrase.
                    UpdateOverheadUi(actor);
                }
            }
        }

        internal void OnCharacterTypeChangedEvent(int id, IPersonInfo personInfo)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                // The actor gets the new info first, so the refresh that follows sees the new
                // type.
                actor.UpdateCharacterType(personInfo);

                UpdateOverheadUi(actor);
            }
        }

        internal void OnCharacterAppearanceChangedEvent(int id)
        {
            if (Actors.TryGetValue(id, out var actor))
            {
                actor.UpdateAppearance();
            }
        }

        /// <summary>
        /// Wired to every actor's click event in DoCreateCharacter. The base ignores clicks.
        /// </summary>
        protected virtual void OnCharacterClick(int actorId, PointerEventData eventData) {}
        /// <summary>
        /// Implementation shoud update character's overhead UI icons
        /// </summary>
        /// <param name="actor"></param>
        protected virtual void UpdateOverheadUi(ICharacterActor actor) {}
        protected virtual void OnTrainerEnter(int id) { }

        protected void SendCharacterSelectedEvent(IPersonInfo personInfo, bool focus)
        {
            onCharacterSelected?.Invoke(personInfo, focus);
        }

        protected void SendCharacterDeselectedEvent(IPersonInfo personInfo)
        {
            onCharacterDeselected?.Invoke(personInfo);

            // After the event listeners run, the HUD person panel is told directly.
            gui.hud.personPanel.OnCharacterDeselected();
        }

        private void SendStartExerciseEvent(IPersonInfo personInfo, int equipmentId, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            onStartExercise?.Invoke(personInfo, equipmentId, exerciseAnimation, initiator, duration, flags, speed);
        }

        private void SendEndExerciseEvent(IPersonInfo personInfo, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            onEndExercise?.Invoke(personInfo, equipmentId, exercise, initiator, flags);
        }

        /// <summary>
        /// Uses the id-based overload after the wait, so an actor removed during the delay only
        /// logs a warning.
        /// </summary>
        protected IEnumerator UpdateOverheadUiAfterDelayJob(int actorId, float delay)
        {
            yield return new WaitForSeconds(delay);
            UpdateOverheadUi(actorId);
        }

        private void ShowHintOverheadUiIcon(ICharacterActor actor, string text, float autoHideDelay = -1f, Action onAutoHide = null)
        {
            var overheadUiIconPrefab = HintTextIconPrefab;
            var overheadUiIcon = new OverheadIconInstanceHolder<HintTextIcon>(overheadUiIconPrefab, null, false);
            // The default of -1 keeps the prefab's own auto-hide delay. Any value of 0 or more
            // replaces it, for example 2.5 for leaving visitors.
            if (autoHideDelay >= 0)
                overheadUiIcon.icon.autoHideDelay = autoHideDelay;
            overheadUiIcon.instance.txtHint.text = text;
            // The bubble is drawn in front when this actor is the selected character.
            overheadUiIcon.icon.FrontIcon = actor.id == logic.selectedCharacterId;
            overheadUiIcon.icon.onAutoHide = onAutoHide;
            actor.SetOverheadUIIcon(overheadUiIcon, true);
        }

        private ICharacterActor DoCreateCharacter(Person person, IRoomView room, Vector3 worldPosition, Quaternion rotation)
        {
            var id = person.id;
            // The type name comes from the runtime type of person, so subclasses of Person can
            // match different setup entries.
            var characterSetupData = FindRuntimeCharacterSetupData(person.appearance, person.GetType().Name);
            
            var actorObject = Instantiate(characterSetupData.csd.characterPrefab);
            actorObject.name = string.Format(nameFormatString, id, person.name.Trim(NameTrimChars));
            var actor = actorObject.GetComponent<ICharacterActor>();
            // A prefab without an ICharacterActor component gives null, and no callbacks or
            // dictionary entry are added.
            if (actor != null)
            {
                // Callbacks are hooked before Init so that position updates raised during Init are
                // not missed. Dictionary.Add throws on a duplicate id, which
                // CreateCharacterRequest rules out beforehand.
                actor.onCharacterActorPositionUpdated += OnCharacterActorPositionUpdated;
                actor.pointerClickEvent.AddListener(OnCharacterClick);
                actor.Init(this, id, person, room.RoomConductor, room.ActorsDisplayMode, characterSetupData, ActorSettings, worldPosition, rotation);
                Actors.Add(id, actor);
                // A person spawned already in ExerciseComplete with a completed quest replays the
                // looping quest emote. Unlike the state handler, an in-progress quest queues no
                // emote here.
                if (person.state == PersonState.ExerciseComplete)
                {
                    var questStage = logic.GetQuestStage(id);
                
                    if (questStage.HasValue && questStage.Value == QuestStage.Completed)
                        actor.QueuePlayEmoteAnimation(AnimationSocial.SocialQuest, -1, true);
                }
                UpdateOverheadUi(actor);
                
                // Raised only after the actor is registered and its icon refreshed, so listeners
                // can look it up by id.
                onCharacterCreated?.Invoke(person);
                return actor;
            }

            return null;
        }

        private RuntimeCharacterSetupData FindRuntimeCharacterSetupData(PersonAppearance appearance, string typeName)
        {
            // A linear scan that returns the runtime entry at the index of the first matching key,
            // or null if none match.
            for (var i = 0; i < CharactersSetupDataSet.charactersSetupData.Length; i++)
            {
                if (CharactersSetupDataSet.charactersSetupData[i].characterTypeKey.MatchPerson(appearance, typeName))
                {
                    return runtimeCharacterSetupData[i];
                }
            }
            return null;
        }
        
        #region event handlers
        
        private void OnRoomActivatedEvent(string roomName)
        {
            // Activation and deactivation both re-read the room's current display mode, so one
            // routine serves both events.
            UpdateActorsDisplayMode(roomName);
        }
        
        private void OnRoomDeactivatedEvent(string roomName)
        {
            UpdateActorsDisplayMode(roomName);
        }

        private void UpdateActorsDisplayMode(string roomName)
        {
            var room = clubInteractionProvider.GetRoom(roomName);
            var displayMode = room.ActorsDisplayMode;
            foreach (var actor in Actors.Values)
            {
                // Only actors whose info names this room change. Actors elsewhere keep their
                // current mode.
                if (actor.personInfo.roomName == roomName)
                    actor.SetDisplayMode(displayMode);
            }
        }
        
        #endregion //event handlers
        
        /// <summary>
        /// Deconstructs the getter's tuple. Exceptions are not caught here and reach
        /// CreateCharacterRequest's catch.
        /// </summary>
        private void CalculateSpawnDestinationCoordinates(Destination spawnDestination, IRoomView room, out Vector3 worldPosition,
            out Quaternion rotation)
        {
            (worldPosition, rotation) = SpawnPositionGetter.GetSpawnPositionFor(spawnDestination, roomView: room);
        }

        /// <summary>
        /// Position reports reach the logic layer only when it is a LogicPersonManagerGame.
        /// Otherwise the null-conditional drops them.
        /// </summary>
        private void OnCharacterActorPositionUpdated(int id, RoomCoordinates position, float heading)
        {
            (logic as LogicPersonManagerGame)?.OnCharacterPositionUpdated(id, position, heading);
        }
    }
}
