/*
 * Turns requests from the person logic layer into operations on character actors in the scene.
 * Each live actor is stored by person id in one dictionary, and almost every request or bridge
 * event begins by looking its actor up there. Awake must run first. It builds the runtime setup
 * array in the same order as the serialized setup set, and creation relies on that matching order.
 * Creation works out a spawn position, instantiates the prefab that matches the person's
 * appearance and type name, initializes it and registers it. Later handlers queue moves, exercises
 * and emotes on the actor and call the overridable UpdateOverheadUI hook. Selection, clicks,
 * kicking, quests and cursors are left as empty virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalraLio.Bridges;
using GalraLio.Common;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using PersonData = GalraLio.MyGym.Data.Person.PersonData;

namespace GalraLio.MyGym.Presentation.Facades
{ 
    /// <summary>
    /// Abstract base for concrete character managers. Its virtual members for overhead UI, clicks,
    /// trainers, selection, kicking, quest claiming and cursors do nothing or return null or false
    /// here, so derived classes supply that behaviour.
    /// </summary>
    public abstract class PresentationCharacterManagerBase : BasePresenter<IPresentationCharacterManager, ILogicPersonManager>, IPresentationCharacterManager, ICharacterInteractionProvider
    {
        /// <summary>
        /// Trim removes these characters only from the ends of a name, so quotes or brackets inside
        /// a name stay in the GameObject name.
        /// </summary>
        protected static readonly char[] nameTrimChars = { '"', '\'', '{', '}', '(', ')', };
        /// <summary>
        /// Instantiated actors are named with the id, then the trimmed person name; for example, id
        /// 12 with name "{Sam}" gives "C:12 Sam".
        /// </summary>
        protected static readonly string nameFormatString = "C:{0} {1}";
        
        /// <summary>
        /// Its charactersSetupData array is indexed in parallel with runtimeCharacterSetupData, so
        /// reordering it changes which runtime entry a match returns.
        /// </summary>
        [SerializeField, Header("Characters setup settings")]
        protected CharactersSetupDataSet charactersSetupDataSet;
        /// <summary>
        /// Passed to every actor's Init, and its portraitMaterialPolicyName is used for portraits
        /// built from an appearance.
        /// </summary>
        [Header("Actor customization"), SerializeField]
        protected CharacterActorSettings actorSettings;

        [SerializeField, Header("Overhead UI")]
        protected SingleActionIcon characterOverheadIconPrefab;
        [SerializeField]
        protected SingleActionIconWithRewardMultiplier characterOverheadIconWithRewardMultiplierPrefab;
        [SerializeField]
        protected SingleActionAnimatedIcon characterOverheadAnimatedIconPrefab;
        [SerializeField]
        protected SingleActionIcon charTrainClientOverheadIconPrefab;
        [SerializeField]
        protected AnimatedActionIcon characterOverheadFadingIconPrefab;
        /// <summary>
        /// ShowHintOverheadUIIcon wraps this prefab in a new OverheadIconInstanceHolder on each
        /// call.
        /// </summary>
        [SerializeField]
        protected HintTextIcon hintTextIconPrefab;

        /// <summary>
        /// Filled in Awake with one slot per serialized setup entry. A slot whose preparation
        /// returned null stays null, and the whole array is null when the set is empty.
        /// </summary>
        protected RuntimeCharacterSetupData[] runtimeCharacterSetupData;
        /// <summary>
        /// Read from the main camera in Awake; it is null if that camera has no CameraController.
        /// </summary>
        protected CameraController cameraController;

        /// <summary>
        /// Registry of live actors keyed by person id. DoCreateCharacter adds to it and
        /// DestroyCharacterRequest removes from it. Most handlers do nothing for an id missing
        /// here, and a few log an error.
        /// </summary>
        protected Dictionary<int, ICharacterActor> actors = new Dictionary<int, ICharacterActor>();

        /// <summary>
        /// Raised from OnCharacterActorPositionUpdated, which every created actor is subscribed to.
        /// </summary>
        public event CharacterPositionUpdated onCharacterPositionUpdated;
        public event OnCharacterSelected onCharacterSelected;
        public event OnCharacterDeselected onCharacterDeselected;
        /// <summary>
        /// Raised by DoCreateCharacter only after the actor is registered and its overhead UI has
        /// been updated, so listeners can already look the id up.
        /// </summary>
        public event OnCharacterCreated onCharacterCreated;
        public event OnCharacterRemoved onCharacterRemoved;
        public event OnStartExercise onStartExercise;
        public event OnSwitchExercise onSwitchExercise;
        public event OnEndExercise onEndExercise;

        #region Monobehaviour

        /// <summary>
        /// The base Awake runs first, then the runtime setup data is built. That data must exist
        /// before any creation request, because FindRuntimeCharacterSetupData indexes it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            runtimeCharacterSetupData = PrepareRuntimeCharactersSetupData(charactersSetupDataSet.charactersSetupData);

            // Camera.main finds the camera tagged MainCamera; without one this line throws.
            cameraController = Camera.main.GetComponent<CameraController>();

            // Activating and deactivating a room both reapply that room's display mode to its
            // actors. The provider is checked because it may be absent.
            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            }
        }

        /// <summary>
        /// Removes the same two handlers added in Awake, so the provider stops calling into this
        /// destroyed component.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
            }
        }

        #endregion

        #region Logic events

        /// <summary>
        /// A duplicate id is ignored and the existing actor is kept. The spawn point is resolved in
        /// three tiers: the requested destination, then the centre of the whole-room zone, then
        /// room coordinate zero. Each fallback logs an error.
        /// </summary>
        public virtual void CreateCharacterRequest(int id, IPersonInfo personInfo, CharacterDestination spawnDestination)
        {
            if (!actors.ContainsKey(id))
            {
                // The room comes from the person's room name and is used below without a null
                // check.
                IRoomView room = clubInteractionProvider.GetRoom(personInfo.roomName);

                // Only the Coordinates and Zone modes can succeed here; every other mode goes to
                // the fallback.
                if (!CalculateSpawnDestinationCoordinates(spawnDestination, room, out Vector3 worldPosition, out Quaternion rotation))
                {
                    // Fallback - spawn at the center of the room.
                    rotation = Quaternion.AngleAxis(spawnDestination.heading, Vector3.up);
                    // For the fallback, the rotation is built from the heading alone; for example,
                    // a heading of 90 turns the character 90 degrees about the world up axis.
                    if (!room.GetZoneCenter(CharacterDestination.wholeRoom, out worldPosition))
                    {
                        // Worst fallback - spawn at the local zero coordinates.
                        Debug.LogError($"Any attempts to find spawn position for character {id} (\"{personInfo.name}\") failed, spawning at the local zero coordinates!");
                        // Coordinate zero is mapped to a room-local position and then to world
                        // space through the room object's transform, the same two steps used for
                        // Coordinates destinations.
                        worldPosition = room.roomConductor.roomObject.transform.TransformPoint(room.roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(RoomCoordinates.zero));
                    }
                    else
                    {
                        Debug.LogError($"Wrong spawn destination for character {id} (\"{personInfo.name}\"), spawning at the center of room!");
                    }
                }

                DoCreateCharacter(id, personInfo, room, worldPosition, rotation);
            }
        }

        /// <summary>
        /// For an unknown id nothing happens and no removal event is raised. For a known id the
        /// actor is destroyed, its position handler is detached, it leaves the registry, and then
        /// listeners are told.
        /// </summary>
        public virtual void DestroyCharacterRequest(int id)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.Destroy();
                actor.onCharacterActorPositionUpdated -= OnCharacterActorPositionUpdated;
                actors.Remove(id);
                
                onCharacterRemoved?.Invoke(id);
            }
        }

        /// <summary>
        /// The completion callback goes to the actor. When the id is unknown, only an error is
        /// logged and onComplete is never invoked.
        /// </summary>
        public virtual void MoveCharacterRequest(int id, CharacterDestination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onComplete)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.Move(destination, movementSettingsInfo, onComplete);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("Character actor with id {0} not found! Cannot move to destination.", id);
            }
        }

        /// <summary>
        /// An unknown id is ignored silently.
        /// </summary>
        public virtual void StopCharacterRequest(int id)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.StopMovement();  
            }
        }

        /// <summary>
        /// The world position comes from GetWorldPositionForDestination; when that returns false,
        /// an error is logged and the actor stays where it is. An unknown id is ignored silently.
        /// </summary>
        public virtual void TeleportCharacterRequest(int id, CharacterDestination destination)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                if (GetWorldPositionForDestination(actor, destination, out Vector3 worldPosition))
                {
                    actor.TeleportTo(worldPosition);
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat("Character actor with id {0} not found! Cannot move to destination.", id);
                }
            }
        }

        public virtual void ChangeCharacterMovementModeRequest(int id, MovementMode mode)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.ChangeMovementMode(mode);
            }
        }

        /// <summary>
        /// Nothing happens when either the actor or the target room is unknown. The order is: move
        /// the actor to the new room conductor, take the new room's display mode, then refresh the
        /// overhead UI for the new state.
        /// </summary>
        public virtual void TransferCharacterRequest(int id, string newRoomName)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                IRoomView room = clubInteractionProvider.GetRoom(newRoomName);
                if (room != null)
                {
                    actor.TransferToRoom(room.roomConductor);
                    
                    actor.SetDisplayMode(room.actorsDisplayMode);

                    UpdateOverheadUI(actor);
                }
            }
        }

        /// <summary>
        /// The exercise is queued on the actor together with the equipment provider, so the actor
        /// can reach the equipment. The UI refresh and the start event follow immediately, without
        /// waiting for the queued exercise to play.
        /// </summary>
        public virtual void StartExerciseRequest(int id, int equipmentId, int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.QueueEquipmentExercise(equipmentId, equipmentInteractionProvider, exerciseTier, exerciseAnimation, initiator, duration, flags, speed);

                UpdateOverheadUI(actor);
                SendStartExerciseEvent(actor.personInfo, equipmentId, exerciseAnimation, initiator, duration, flags, speed);
            }
        }

        /// <summary>
        /// The icon is removed at once. The refresh is rescheduled through DelayedInvoke with a
        /// zero delay, and it passes the id rather than the actor, so the refresh looks the actor
        /// up again when it runs and does nothing if the actor has been removed by then.
        /// </summary>
        public virtual void SwitchExerciseRequest(int id, int exerciseTier, int exerciseAnimation, float speed)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.QueueSwitchEquipmentExercise(equipmentInteractionProvider, exerciseTier, exerciseAnimation, speed);

                actor.RemoveOverheadUIIcon();
                DelayedInvoke(() => UpdateOverheadUI(id), 0f);

                // Raises the event directly, which has the same effect as SendSwitchExerciseEvent.
                onSwitchExercise?.Invoke(actor.personInfo, exerciseAnimation, speed);
            }
        }

        /// <summary>
        /// The end is queued on the actor, then the quest stage picks an emote, then the overhead
        /// UI and the end event follow.
        /// </summary>
        public virtual void EndExerciseRequest(int id, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.QueueEquipmentExerciseEnd(equipmentId, equipmentInteractionProvider, flags);

                // A null stage means no emote is queued; only the InProgress and Completed stages
                // are handled below.
                QuestStage? stage = logic.GetQuestStage(id);
                if (stage.HasValue)
                {
                    switch (stage)
                    {
                        case QuestStage.InProgress:
                        {
                            // A skipped exercise during a quest in progress also asks the logic to
                            // select this character.
                            if ((flags & ExerciseFlags.Skipped) != 0)
                            {
                                logic.SelectCharacterRequest(id);
                            }

                            // Victory plays once, without turning toward the camera.
                            actor.QueuePlayEmoteAnimation(AnimationSocial.Victory, 1, false, null);
                            break;
                        }
                        case QuestStage.Completed:
                        {
                            // A completed quest queues VictoryJump with a loop count of -1,
                            // turning toward the camera.
                            actor.QueuePlayEmoteAnimation(AnimationSocial.VictoryJump, -1, true, null);
                            break;
                        }
                    }
                }

                UpdateOverheadUI(actor);
                SendEndExerciseEvent(actor.personInfo, equipmentId, exercise, initiator, flags);
            }
        }

        public virtual void PlayEmoteAnimationRequest(int id, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.QueuePlayEmoteAnimation(animationId, loopCount, rotateTowardsCamera, onComplete);
            }
        }

        /// <summary>
        /// Each successful branch queues the look-at, hands onComplete to the actor and returns.
        /// Every failure falls through to the invoke at the end, so the caller is still notified:
        /// an unknown actor, missing equipment, person, zone or room, or a mode with no case.
        /// </summary>
        public virtual void PersonLookAtRequest(int id, CharacterDestination lookAtDestination, Action onComplete)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                switch (lookAtDestination.mode)
                {
                    case CharacterDestination.Mode.Coordinates:
                    {
                        // Room coordinates become room-local, then world space through the room
                        // object's transform.
                        Vector3 point = actor.roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(lookAtDestination.coordinates);
                        point = actor.roomConductor.roomObject.transform.TransformPoint(point);
                        actor.QueueLookAt(point, onComplete);
                        return;
                    }
                    case CharacterDestination.Mode.Equipment:
                    {
                        IEquipmentActor targetActor = equipmentInteractionProvider.GetEquipmentActor(lookAtDestination.equipmentId);
                        if (targetActor != null)
                        {
                            // With no prefix, the actor faces the equipment's own position. With a
                            // prefix, it faces the navigation point matching that prefix that is
                            // closest to the actor and fits the actor's area mask.
                            String npp = lookAtDestination.navPointNamePrefix;
                            Vector3 point = npp == null
                                ? targetActor.position
                                : targetActor.GetClosestNavigationPoint(actor.position, actor.navigationAreaMask, npp).position;
                            actor.QueueLookAt(point, onComplete);
                            return;
                        }
                        else
                        {
                            UnityEngine.Debug.LogErrorFormat("Equipment actor with id {0} not found! Cannot look at equipment.", lookAtDestination.equipmentId);
                        }

                        break;
                    }
                    case CharacterDestination.Mode.Person:
                    {
                        if (actors.TryGetValue(lookAtDestination.characterId, out ICharacterActor targetActor))
                        {
                            actor.QueueLookAt(targetActor.position, onComplete);
                            return;
                        }
                        else
                        {
                            UnityEngine.Debug.LogErrorFormat("Character actor with id {0} not found! Cannot look at actor.", lookAtDestination.characterId);
                        }

                        break;
                    }
                    // Looking at a zone uses its centre, while moving to a zone uses a random
                    // point inside it.
                    case CharacterDestination.Mode.Zone:
                    {
                        IRoomView room = clubInteractionProvider.GetRoom(actor.personInfo.roomName);
                        if (room != null)
                        {
                            if (room.GetZoneCenter(lookAtDestination.zoneName, out Vector3 zoneCenter))
                            {
                                actor.QueueLookAt(zoneCenter, onComplete);
                                return;
                            }
                            else
                            {
                                UnityEngine.Debug.LogErrorFormat("Room Zone named '{0}' not found in room '{1}'.", lookAtDestination.zoneName, actor.roomConductor.roomObject.name);
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.LogErrorFormat("Cannot find room '{0}'.", actor.personInfo.roomName);
                        }

                        break;
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("Character actor with id {0} not found! Cannot look at destination.", id);
            }

            // Reached only on failure paths, because every success returns early.
            onComplete?.Invoke();
        }
        
        #endregion

        /// <summary>
        /// Default returns no cursor object for any type; derived classes may supply one.
        /// </summary>
        public virtual GameObject GetCursorObject(CharacterCursorType type)
        {
            return null;
        }

        /// <summary>
        /// Returns true with a world position for the Coordinates, Equipment, Person and Zone
        /// modes, and false with a default position when a lookup fails or the mode has no case. A
        /// nonzero distanceMultiplier moves the point along the line from the actor by agent radius
        /// times multiplier. For example, actor at origin, target (4,0,0), radius 0.5 and
        /// multiplier -2 give (3,0,0).
        /// </summary>
        public bool GetWorldPositionForDestination(ICharacterActor actor, CharacterDestination destination, out Vector3 worldPosition)
        {
            switch (destination.mode)
            {
                case CharacterDestination.Mode.Coordinates:
                {
                    worldPosition = actor.roomConductor.roomObject.transform.TransformPoint(actor.roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(destination.coordinates));

                    if (destination.distanceMultiplier != 0f)
                    {
                        // If the target coincides with the actor, Vector3.normalized of the zero
                        // vector is zero, so no offset is applied.
                        Vector3 direction = worldPosition - actor.position;
                        worldPosition += direction.normalized * (actor.navigationAgentRadius * destination.distanceMultiplier);
                    }

                    return true;
                }

                case CharacterDestination.Mode.Equipment:
                {
                    IEquipmentActor targetActor = equipmentInteractionProvider.GetEquipmentActor(destination.equipmentId);
                    if (targetActor != null)
                    {
                        string npp = destination.navPointNamePrefix;
                        // With no prefix, the closest approaching point for the destination's
                        // exercise tier is used. With a prefix, the closest navigation point
                        // matching it is used.
                        NavigationPoint navigationPoint = npp == null
                                ? targetActor.GetClosestApproachingPoint(actor.position, actor.navigationAreaMask, destination.exerciseTier)
                                : targetActor.GetClosestNavigationPoint(actor.position, actor.navigationAreaMask, npp);
                        worldPosition = navigationPoint.position;

                        if (destination.distanceMultiplier != 0f)
                        {
                            Vector3 direction = worldPosition - actor.position;
                            worldPosition += direction.normalized * (actor.navigationAgentRadius * destination.distanceMultiplier);
                        }

                        return true;
                    }
                    else
                    {
                        Debug.LogFormat("Equipment actor with id {0} not found! Cannot move to equipment.", destination.equipmentId);
                    }

                    break;
                }

                case CharacterDestination.Mode.Person:
                {
                    if (actors.TryGetValue(destination.characterId, out ICharacterActor targetActor))
                    {
                        // The target actor computes the point itself from the radius and
                        // multiplier, so no extra offset is added here.
                        worldPosition = targetActor.GetNearestWorldPoint(actor.position, actor.navigationAgentRadius, destination.distanceMultiplier);

                        return true;
                    }
                    else
                    {
                        Debug.LogFormat("Character actor with id {0} not found! Cannot move to character actor.", destination.characterId);
                    }
                    break;
                }

                case CharacterDestination.Mode.Zone:
                {
                    IRoomView room = clubInteractionProvider.GetRoom(actor.personInfo.roomName);
                    if (room != null)
                    {
                        // Each call picks a fresh random point, so two requests to the same zone
                        // usually give different positions.
                        if (room.GenerateRandomPointInsideZone(destination.zoneName, out worldPosition))
                        {
                            if (destination.distanceMultiplier != 0f)
                            {
                                Vector3 direction = worldPosition - actor.position;
                                worldPosition += direction.normalized * (actor.navigationAgentRadius * destination.distanceMultiplier);
                            }

                            return true;
                        }
                        else
                        {
                            UnityEngine.Debug.LogErrorFormat(
                                "Room Zone named '{0}' not found in room '{1}'.",
                                destination.zoneName,
                                actor.roomConductor.roomSetupDataInfo.name);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogErrorFormat("Cannot find room '{0}'.", actor.personInfo.roomName);
                    }
                    break;
                }
            }

            // Out parameters must be assigned before returning false.
            worldPosition = default;
            return false;
        }

        #region ICharacterInteractionProvider impl

        /// <summary>
        /// No-op by default; derived classes provide kicking.
        /// </summary>
        public virtual void KickVisitor(int id)
        {
        }

        /// <summary>
        /// No-op by default; derived classes provide quest claiming.
        /// </summary>
        public virtual void ClaimQuest(int id)
        {
        }

        /// <summary>
        /// The invalid id is rejected before the lookup. Unknown ids also give null.
        /// </summary>
        ICharacterActor ICharacterInteractionProvider.GetCharacterActorBy(int id)
        {
            return (id != PersonData.InvalidId && actors.TryGetValue(id, out ICharacterActor actor)) ? actor : null;
        }

        /// <summary>
        /// Base implementation selects nothing and reports false.
        /// </summary>
        public virtual bool SelectCharacter(int id)
        {
            return false;
        }

        public virtual void DeselectCharacter(int id)
        {
        }

        /// <summary>
        /// The selection lives in the logic layer; this class keeps no copy of it.
        /// </summary>
        int ICharacterInteractionProvider.selectedCharacterId
        {
            get { return logic.selectedCharacterId; }
        }

        /// <summary>
        /// Null when the id has no live actor.
        /// </summary>
        CharacterPortrait ICharacterInteractionProvider.GetPortrait(int id)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                return actor.GetPortrait();
            }
            return null;
        }

        /// <summary>
        /// Builds a portrait from an appearance and type name, with no actor needed, by passing
        /// this component's transform and the configured material policy. Returns null when no
        /// setup entry matches.
        /// </summary>
        CharacterPortrait ICharacterInteractionProvider.GetPortrait(PersonAppearance appearance, string typeName)
        {
            RuntimeCharacterSetupData cs = FindRuntimeCharacterSetupData(appearance, typeName);
            return cs != null ? cs.CreatePortrait(transform, appearance, actorSettings.portraitMaterialPolicyName) : null;
        }

        #endregion

        /// <summary>
        /// Id-based overload used by the delayed refreshes; it does nothing for an id no longer
        /// registered.
        /// </summary>
        public void UpdateOverheadUI(int actorId)
        {
            if (actors.TryGetValue(actorId, out ICharacterActor actor))
            {
                UpdateOverheadUI(actor);
            }
        }

        /// <summary>
        /// Bound through the bridge by the event name string, which must match the sender's name
        /// exactly. For trainers, only the Refused state matters: leaving it removes the icon and
        /// entering it refreshes the UI.
        /// </summary>
        [BridgeBinder.BindBridgeEvent("CharacterStateChangedEvent")]
        void OnCharacterStateChangedEvent(int id, PersonState oldState, PersonState newState)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                if (actor.personInfo is IPersonTrainerInfo)
                {
                    if (oldState == PersonState.Refused)
                    {
                        actor.RemoveOverheadUIIcon();
                    }
                    else if (newState == PersonState.Refused)
                    {
                        UpdateOverheadUI(actor);
                    }
                }
                else if (newState == PersonState.ExerciseComplete && oldState != PersonState.Workout)
                {
                    QuestStage? stage = logic.GetQuestStage(id);
                    if (stage.HasValue)
                    {
                        switch (stage)
                        {
                            case QuestStage.InProgress:
                            {
                                actor.QueuePlayEmoteAnimation(AnimationSocial.Victory, 1, false, null);
                                break;
                            }
                            case QuestStage.Completed:
                            {
                                actor.QueuePlayEmoteAnimation(AnimationSocial.VictoryJump, -1, true, null);
                                break;
                            }
                        }
                    }

                    UpdateOverheadUI(actor);
                }
            }
        }

        [BridgeBinder.BindBridgeEvent("CharacterEnteredRoomEvent")]
        void OnCharacterEnteredRoomEvent(int id)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                // Passes 1 when the person's room is the active room, and 0.25 otherwise.
                View.Sound.instance.NewVisitor(actor.personInfo.roomName == clubInteractionProvider.activeRoomName ? 1f : 0.25f);

                // Greeting plays once, turning toward the camera.
                actor.QueuePlayEmoteAnimation(AnimationSocial.Greeting, 1, true, null);

                UpdateOverheadUI(actor);

                // Trainers additionally trigger the OnTrainerEnter hook after the greeting and UI
                // refresh.
                if (actor.personInfo is IPersonTrainerInfo trainerInfo)
                {
                    OnTrainerEnter(id);
                }
            }
        }

        [BridgeBinder.BindBridgeEvent("CharacterLeavingRoomEvent")]
        void OnCharacterLeavingRoomEvent(int id, bool kicked)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                // A kicked visitor just loses its icon. Other leaving visitors show one random
                // phrase from the data tables as a hint for 2.5 seconds; Random.Range with int
                // bounds excludes the upper bound, so the index stays below Length.
                if (actor.personInfo is IPersonVisitorInfo visitorInfo)
                {
                    if (kicked)
                    {
                        actor.RemoveOverheadUIIcon();
                    }
                    else
                    {
                        ShowHintOverheadUIIcon(actor, DataTables.instance.personsPhrases[UnityEngine.Random.Range(0, DataTables.instance.personsPhrases.Length)].phrase_text, 2.5f, null);
                    }
                }
                else
                {
                    // Non-visitors leaving only get an overhead refresh.
                    UpdateOverheadUI(actor);
                }
            }
        }

        [BridgeBinder.BindBridgeEvent("CharacterTypeChangedEvent")]
        void OnCharacterTypeChangedEvent(int id, IPersonInfo personInfo)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                // The actor receives the new person info before the UI refresh, so the refresh
                // sees the new type.
                actor.UpdateCharacterType(personInfo);
                UpdateOverheadUI(actor);
            }
        }

        [BridgeBinder.BindBridgeEvent("CharacterAppearanceChangedEvent")]
        void OnCharacterAppearanceChangedEvent(int id)
        {
            if (actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.UpdateAppearance();
            }
        }

        protected virtual void OnCharacterClick(int actorId, PointerEventData eventData)
        {
        }

        /// <summary>
        /// Central refresh hook called after creation, transfers, exercises and state events; the
        /// base version does nothing.
        /// </summary>
        protected virtual void UpdateOverheadUI(ICharacterActor actor)
        {
        }

        protected virtual void OnTrainerEnter(int id)
        {
        }

        /// <summary>
        /// These Send helpers exist because C# only lets the declaring class invoke its events, so
        /// derived classes raise them through these methods.
        /// </summary>
        protected void SendCharacterSelectedEvent(IPersonInfo personInfo, bool focus)
        {
            onCharacterSelected?.Invoke(personInfo, focus);
        }

        protected void SendCharacterDeselectedEvent(IPersonInfo personInfo)
        {
            onCharacterDeselected?.Invoke(personInfo);
            // Deselection also notifies the HUD person panel directly, besides the event
            // listeners.
            gui.hud.personPanel.OnCharacterDeselected();
        }

        protected void SendCharacterCreatedEvent(IPersonInfo personInfo)
        {
            onCharacterCreated?.Invoke(personInfo);
        }

        protected void SendCharacterRemovedEvent(int id)
        {
            onCharacterRemoved?.Invoke(id);
        }

        protected void SendStartExerciseEvent(IPersonInfo personInfo, int equipmentId, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            onStartExercise?.Invoke(personInfo, equipmentId, exerciseAnimation, initiator, duration, flags, speed);
        }

        protected void SendSwitchExerciseEvent(IPersonInfo personInfo, int exerciseAnimation, float speed)
        {
            onSwitchExercise?.Invoke(personInfo, exerciseAnimation, speed);
        }

        protected void SendEndExerciseEvent(IPersonInfo personInfo, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            onEndExercise?.Invoke(personInfo, equipmentId, exercise, initiator, flags);
        }

        /// <summary>
        /// Coroutine to start with StartCoroutine. WaitForSeconds uses scaled game time, then the
        /// id-based refresh runs, which skips actors removed meanwhile.
        /// </summary>
        protected IEnumerator UpdateOverheadUIAfterDelayJob(int actorId, float delay)
        {
            yield return new WaitForSeconds(delay);

            UpdateOverheadUI(actorId);
        }

        /// <summary>
        /// A negative autoHideDelay keeps the prefab's own delay; for example, the default -1
        /// leaves it untouched and 2.5 overrides it. The icon is put in front when the actor is the
        /// selected character, and it replaces the actor's current overhead icon.
        /// </summary>
        protected void ShowHintOverheadUIIcon(ICharacterActor actor, string text, float autoHideDelay = -1.0f, Action onAutoHide = null)
        {
            OverheadIconInstanceHolder<HintTextIcon> iconHolder = new OverheadIconInstanceHolder<HintTextIcon>(hintTextIconPrefab);

            if (autoHideDelay >= 0.0f)
            {
                iconHolder.icon.autoHideDelay = autoHideDelay;
            }

            iconHolder.instance.txtHint.text = text;
            iconHolder.icon.FrontIcon = actor.id == logic.selectedCharacterId;

            iconHolder.icon.onAutoHide = onAutoHide;

            actor.SetOverheadUIIcon(iconHolder);
        }

        void DoCreateCharacter(int id, IPersonInfo personInfo, IRoomView room, Vector3 worldPosition, Quaternion rotation)
        {
            // Setup is matched on the concrete runtime type name of the person info; for example,
            // an object of a class named TrainerInfo matches the key for "TrainerInfo".
            RuntimeCharacterSetupData cs = FindRuntimeCharacterSetupData(personInfo.appearance, personInfo.GetType().Name);
            GameObject go = GameObject.Instantiate(cs.csd.characterPrefab);

            if (go != null)
            {
                go.name = String.Format(nameFormatString, id, personInfo.name.Trim(nameTrimChars));

                ICharacterActor ca = go.GetComponent<ICharacterActor>();
                if (ca != null)
                {
                    // Handlers are attached before Init, so any events the actor raises during
                    // Init are not missed. The actor is registered only after Init.
                    ca.onCharacterActorPositionUpdated += OnCharacterActorPositionUpdated;
                    ca.pointerClickEvent.AddListener(OnCharacterClick);
                    ca.Init(this, id, personInfo, room.roomConductor, room.actorsDisplayMode, cs, actorSettings, worldPosition, rotation);

                    actors.Add(id, ca);

                    // Start with victory animation if quest stage is "Completed" and actor initial state is "ExerciseComplete".
                    if (personInfo.state == PersonState.ExerciseComplete)
                    {
                        QuestStage? stage = logic.GetQuestStage(id);
                        if (stage.HasValue && stage.Value == QuestStage.Completed)
                        {
                            ca.QueuePlayEmoteAnimation(AnimationSocial.VictoryJump, -1, true, null);
                        }
                    }

                    UpdateOverheadUI(ca);

                    onCharacterCreated?.Invoke(personInfo);
                }
            }
        }

        /// <summary>
        /// Linear scan where the first matching serialized entry wins, so entry order decides
        /// between overlapping keys. The runtime entry at the same index is returned, or null when
        /// nothing matches.
        /// </summary>
        RuntimeCharacterSetupData FindRuntimeCharacterSetupData(PersonAppearance appearance, String typeName)
        {
            for (int idx = 0; idx < charactersSetupDataSet.charactersSetupData.Length; idx++)
            {
                if (charactersSetupDataSet.charactersSetupData[idx].characterTypeKey.MatchPerson(appearance, typeName))
                {
                    return runtimeCharacterSetupData[idx];
                }
            }
            return null;
        }

        void OnRoomActivatedEvent(string roomName)
        {
            UpdateActorsDisplayMode(roomName);
        }

        void OnRoomDeactivatedEvent(string roomName)
        {
            UpdateActorsDisplayMode(roomName);
        }

        /// <summary>
        /// Forwards each actor's position report to this manager's listeners, with nothing done
        /// when no one is subscribed.
        /// </summary>
        void OnCharacterActorPositionUpdated(int id, RoomCoordinates position, float heading)
        {
            if (onCharacterPositionUpdated != null)
            {
                onCharacterPositionUpdated(id, position, heading);
            }
        }

        /// <summary>
        /// Applies the room's current display mode to every registered actor whose person is in
        /// that room; actors in other rooms keep their mode.
        /// </summary>
        void UpdateActorsDisplayMode(string roomName)
        {
            IRoomView room = clubInteractionProvider.GetRoom(roomName);

            DisplayMode displayMode = room.actorsDisplayMode;

            foreach (ICharacterActor cha in actors.Values)
            {
                if (cha.personInfo.roomName == roomName)
                {
                    cha.SetDisplayMode(displayMode);
                }
            }
        }

        /// <summary>
        /// Coordinates mode uses the given heading for rotation. Zone mode needs a non-empty zone
        /// name and takes both position and rotation from the room. Every other mode logs a warning
        /// and fails, with default outputs.
        /// </summary>
        bool CalculateSpawnDestinationCoordinates(CharacterDestination spawnDestination, IRoomView room, out Vector3 worldPosition, out Quaternion rotation)
        {
            switch (spawnDestination.mode)
            {
                case CharacterDestination.Mode.Coordinates:
                {
                    RoomCoordinates spawnPoint = spawnDestination.coordinates;
                    worldPosition = room.roomConductor.roomObject.transform.TransformPoint(room.roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(spawnPoint));
                    rotation = Quaternion.AngleAxis(spawnDestination.heading, Vector3.up);
                    return true;
                }

                case CharacterDestination.Mode.Zone:
                {
                    if (!String.IsNullOrEmpty(spawnDestination.zoneName))
                    {
                        if (room.GenerateRandomPointInsideZone(spawnDestination.zoneName, out worldPosition, out rotation))
                        {
                            return true;
                        }
                        else
                        {
                            UnityEngine.Debug.LogError($"Room Zone named '{spawnDestination.zoneName}' not found in a room '{room.roomName}'.");
                            return false;
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogError($"Empty room zone name in a '{room.roomName}'!");
                    }
                    break;
                }

                default:
                {
                    UnityEngine.Debug.LogWarning($"CharacterDestination for spawning must be in modes \"Coordinates\" or \"Zone\" but specified mode is {spawnDestination.mode}.");
                    break;
                }
            }

            worldPosition = default;
            rotation = default;
            return false;
        }

        /// <summary>
        /// Keeps the serialized order so that indices match FindRuntimeCharacterSetupData. An empty
        /// input logs a warning and returns null instead of an empty array.
        /// </summary>
        static RuntimeCharacterSetupData[] PrepareRuntimeCharactersSetupData(CharacterSetupData[] charactersSetupData)
        {
            if (charactersSetupData.Length > 0)
            {
                RuntimeCharacterSetupData[] runtimeCharactersSetupData = new RuntimeCharacterSetupData[charactersSetupData.Length];
                for (int idx = 0; idx < charactersSetupData.Length; idx++)
                {
                    RuntimeCharacterSetupData runtimeData = PrepareRuntimeCharacterSetupData(charactersSetupData[idx], idx);
                    if (runtimeData != null)
                    {
                        runtimeCharactersSetupData[idx] = runtimeData;
                    }
                    else
                    {
                        Debug.LogError($"Character Manager: Failed to initialize runtime character data for character at position {idx}.");
                    }
                }
                return runtimeCharactersSetupData;
            }

            Debug.LogWarning("Character Manager: No character setup data present.");
            return null;
        }

        /// <summary>
        /// Animator hashes are computed only for non-empty parameter names; an empty name leaves
        /// that hash at its default.
        /// </summary>
        static RuntimeCharacterSetupData PrepareRuntimeCharacterSetupData(CharacterSetupData csd, int characterIdx)
        {
            RuntimeCharacterSetupData r = new RuntimeCharacterSetupData(csd);

            if (csd.animationCategoryParameter.Length > 0)
            {
                r.animationCategoryParameterHash = Animator.StringToHash(csd.animationCategoryParameter);
            }

            if (csd.animationSelectorParameter.Length > 0)
            {
                r.animationSelectorParameterHash = Animator.StringToHash(csd.animationSelectorParameter);
            }

            if (csd.animationForceSwitchParameter.Length > 0)
            {
                r.animationForceSwitchParameterHash = Animator.StringToHash(csd.animationForceSwitchParameter);
            }

            if (csd.bodyParts != null && csd.bodyParts.Length > 0)
            {
                r.bodyParts = new RuntimeCharacterSetupData.RuntimeBodyPartData[csd.bodyParts.Length];
                for (int idx = 0; idx < csd.bodyParts.Length; idx++)
                {
                    // The body part index is cast to PartType, so serialized body part i must
                    // correspond to the PartType value i.
                    r.bodyParts[idx] = PrepareAllRuntimeBodyPartData(csd, characterIdx, (PersonAppearance.BodyPart.PartType)idx);
                }
            }

            if (csd.animationsSetup != null && csd.animationsSetup.Length > 0)
            {
                r.animations = new AnimationClip[csd.animationsSetup.Length][];
                for (int idx = 0; idx < csd.animationsSetup.Length; idx++)
                {
                    // One clip array per animation category, in the same order as animationsSetup;
                    // it is null where a category has no overrides.
                    r.animations[idx] = GetAnimationsForCategory(csd, idx, characterIdx);
                }
            }

            // Separate area masks are built for ordinary walking and for transfers between rooms.
            r.normalWalkAreaMask = RuntimeCharacterSetupData.GetNavigationAreaMask(csd.normalWalkNavigationAreas);
            r.transferAreaMask = RuntimeCharacterSetupData.GetNavigationAreaMask(csd.transferNavigationAreas);

            return r;
        }

        /// <summary>
        /// When the part type is beyond the serialized body parts, or there are none, an empty
        /// runtime entry is returned instead of null.
        /// </summary>
        static RuntimeCharacterSetupData.RuntimeBodyPartData PrepareAllRuntimeBodyPartData(CharacterSetupData csd, int characterIdx, PersonAppearance.BodyPart.PartType bodyPartType)
        {
            if (csd.bodyParts != null && (int)bodyPartType < csd.bodyParts.Length)
            {
                CharacterSetupData.BodyPart bp = csd.bodyParts[(int)bodyPartType];

                RuntimeCharacterSetupData.RuntimeBodyPartData rbp = new RuntimeCharacterSetupData.RuntimeBodyPartData();

                if (bp.appearanceSets != null && bp.appearanceSets.Length > 0)
                {
                    rbp.partSets = new GameObject[bp.appearanceSets.Length][];
                    for (int idx = 0; idx < bp.appearanceSets.Length; idx++)
                    {
                        rbp.partSets[idx] = PrepareRuntimeBodyPartData(bp, bodyPartType, characterIdx, idx);
                    }
                }

                if (bp.texturesList != null)
                {
                    // Takes the textures list's array as it is, without copying its elements here.
                    rbp.partTextures = bp.texturesList.array;
                }

                return rbp;
            }

            return new RuntimeCharacterSetupData.RuntimeBodyPartData();
        }

        /// <summary>
        /// Returns null for an index past the appearance sets or for a null list entry.
        /// </summary>
        static GameObject[] PrepareRuntimeBodyPartData(CharacterSetupData.BodyPart bp, PersonAppearance.BodyPart.PartType bodyPartType, int characterIdx, int idx)
        {
            if (idx < bp.appearanceSets.Length)
            {
                GameObjectsList gol = bp.appearanceSets[idx];
                if (gol != null)
                {
                    return gol.array;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the category's override clips, or null when the category is out of range or has
        /// no overrides.
        /// </summary>
        static AnimationClip[] GetAnimationsForCategory(CharacterSetupData csd, int categoryIdx, int idx)
        {
            if (categoryIdx < csd.animationsSetup.Length)
            {
                CharacterSetupData.AnimationsSetupData asd = csd.animationsSetup[categoryIdx];
                if (asd.overrideAnimations != null)
                {
                    return asd.overrideAnimations.array;
                }
            }

            return null;
        }
    }
}
