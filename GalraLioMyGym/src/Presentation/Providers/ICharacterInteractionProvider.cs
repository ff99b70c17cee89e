/*
 * Declares the callback types around characters and the interface other presenters use to reach
 * the character presenter. Through it they look up actors by id, select, deselect or kick
 * characters, refresh overhead UI and build portraits. The exercise delegates carry person info
 * and equipment ids rather than actors.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;

namespace GalraLio.MyGym.Presentation.Providers
{
    public delegate void OnCharacterSelected(IPersonInfo personInfo, bool focus);

    public delegate void OnCharacterDeselected(IPersonInfo personInfo);

    public delegate void OnCharacterCreated(Person person);

    public delegate void OnCharacterRemoved(int id);

    public delegate void OnStartExercise(IPersonInfo personInfo, int equipmentId, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);

    public delegate void OnSwitchExercise(IPersonInfo personInfo, int exerciseAnimation, float speed);

    public delegate void OnEndExercise(IPersonInfo personInfo, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);

    /// <summary>
    /// What other presenters may ask of the character presenter: its actors, their portraits and
    /// the character selection.
    /// </summary>
    public interface ICharacterInteractionProvider
    {
        /// <summary>
        /// Only selection, deselection and exercise end are exposed as events here. The creation,
        /// removal, start and switch delegates are declared in this file but are not events of this
        /// interface.
        /// </summary>
        event OnCharacterSelected onCharacterSelected;
        event OnCharacterDeselected onCharacterDeselected;
        event OnEndExercise onEndExercise;
        int selectedCharacterId { get; }
        ICharacterActor GetCharacterActorBy(int id);
        bool SelectCharacter(int id);
        void DeselectCharacter(int id);
        void KickVisitor(int id);
        void UpdateOverheadUi(int actorId);
        /// <summary>
        /// Builds a portrait from an appearance and a type name alone, so no actor has to exist.
        /// </summary>
        CharacterPortrait GetPortrait(PersonAppearance appearance, string typeName);
    }
}
