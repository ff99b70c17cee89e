/*
 * Extends the int-keyed actor with what the character presenter drives: movement with completion
 * callbacks, queued emotes, look-at and equipment exercises, appearance and type updates, and
 * moves between rooms. Init hands over the shared data, id, person info, room, display mode,
 * runtime setup data, settings and starting transform in a single call. Position changes are
 * published in room coordinates together with a heading.
 */
using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Carries the actor id, so one handler can serve many actors.
    /// </summary>
    public delegate void CharacterActorPositionUpdated(int id, RoomCoordinates position, float heading);

    /// <summary>
    /// A character (visitor, trainer, passer-by) as the character presenter drives it: movement,
    /// exercises on equipment, appearance and room transfers.
    /// </summary>
    public interface ICharacterActor : IActor<int>, IPersonView
    {
        event CharacterActorPositionUpdated onCharacterActorPositionUpdated;
        IPersonInfo personInfo { get; }
        /// <summary>
        /// Only the animation is required. By default it loops once, does not turn toward the
        /// camera and has no callback.
        /// </summary>
        void QueuePlayEmoteAnimation(AnimationSocial animationId, int loopCount = 1, bool rotateTowardsCamera = false, Action onComplete = null);
        void QueueLookAt(Vector3 worldLookAtPosition, Action onComplete);
        CharacterPortrait GetPortrait();
        /// <summary>
        /// RuntimeCharacterSetupData is the form that CharacterSetupDataExctractor.ToRuntimeFrom
        /// produces.
        /// </summary>
        void Init(ICharacterActorSharedDataProvider sharedDataProvider, int id, IPersonInfo personInfo, RoomConductor roomConductor, DisplayMode displayMode, RuntimeCharacterSetupData runtimeCharacterSetupData, CharacterActorSettings actorSettings, Vector3 worldPosition, Quaternion rotation);
        void Move(Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onMovementComplete);
        void StopMovement();
        void TeleportTo(Vector3 worldPosition);
        void ChangeMovementMode(MovementMode mode);
        /// <summary>
        /// The equipment interaction provider is passed on every exercise call, along with the
        /// tier, the animation index and the timing.
        /// </summary>
        void QueueEquipmentExercise(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);
        void QueueSwitchEquipmentExercise(IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float speed);
        void QueueEquipmentExerciseEnd(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, ExerciseFlags flags);
        void UpdateCharacterType(IPersonInfo personInfo);
        void UpdateAppearance();
        void TransferToRoom(RoomConductor roomConductor);
    }
}
