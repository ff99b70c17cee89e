/*
 * Declares the requests the person logic sends to the character presenter. The interface is tied
 * to ILogicPersonManager through the two type arguments of IPresenter. Every request after
 * creation names its character by an integer id. Movement, emote and look-at requests report their
 * end through callbacks instead of return values.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager
{
    /// <summary>
    /// What the person logic asks of the character presenter: spawn, move, exercise and remove
    /// the character actors.
    /// </summary>
    public interface IPresentationCharacterManager : IPresenter<ILogicPersonManager, IPresentationCharacterManager>
    {
        /// <summary>
        /// Only this request returns the actor. The others act on a character that already exists
        /// and return nothing.
        /// </summary>
        ICharacterActor CreateCharacterRequest(Person person, Destination spawnDestination);
        void DestroyCharacterRequest(int id);
        /// <summary>
        /// onComplete receives the character id along with the MovementResult, so one callback can
        /// serve several characters and still tell which one finished.
        /// </summary>
        void MoveCharacterRequest(int id, Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onComplete);
        void StopCharacterRequest(int id);
        void TeleportCharacterRequest(int id, Destination destination);
        void ChangeCharacterMovementModeRequest(int id, MovementMode mode);
        void TransferCharacterRequest(int id, RoomType newRoomName);
        /// <summary>
        /// The start request passes equipment, tier and animation as integers, while the end
        /// request takes the Exercise object itself.
        /// </summary>
        void StartExerciseRequest(int id, int equipmentId, int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);
        /// <summary>
        /// Changes the tier, animation and speed of the running exercise without naming any
        /// equipment.
        /// </summary>
        void SwitchExerciseRequest(int id, int exerciseTier, int exerciseAnimation, float speed);
        void EndExerciseRequest(int id, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);
        void PlayEmoteAnimationRequest(int id, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete);
        void PersonLookAtRequest(int id, Destination lookAtDestination, Action onComplete);
    }
}
