/*
 * Declares the logic-side contract for characters, each named by an integer id: callers request
 * selecting, deselecting, moving, kicking, killing or quest claiming, and listen to events when a
 * character changes. GetPersonById turns an id back into a Person. The ILogic base ties this
 * facade to the presentation character manager interface.
 */
using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
    public delegate void CharacterAppearanceChangedEvent(int id);

    /// <summary>
    /// Carries both the previous and the new state, so a handler can react to one transition
    /// without storing the old value itself.
    /// </summary>
    public delegate void CharacterStateChangedEvent(int id, PersonState oldState, PersonState newState);

    public delegate void CharacterEnteredRoomEvent(int id);

    /// <summary>
    /// The kicked flag separates a forced removal from an ordinary departure.
    /// </summary>
    public delegate void CharacterLeavingRoomEvent(int id, bool kicked);

    public delegate void CharacterSelectionEvent(int id, bool selected, bool focus);

    /// <summary>
    /// Passes the new person info along with the id, so handlers need no second lookup.
    /// </summary>
    public delegate void CharacterTypeChangedEvent(int id, IPersonInfo personInfo);
    
    public delegate void SportsmanTypeChangedEvent(int id, SportsmanType newSportsmanType);

    public delegate void CharacterLevelUpEvent(int id, int newLevel);

    public interface ILogicPersonManager : ILogic<ILogicPersonManager, IPresentationCharacterManager>
    {
        bool hasSelection { get; }

        Person GetPersonById(int id);

        int selectedCharacterId { get; }

        /// <summary>
        /// When filters are omitted, personType and roomName arrive as null, and states, being a
        /// params array, arrives as an empty array.
        /// </summary>
        int GetCharactersCount(System.Type personType = null,
            string roomName = null, params PersonState[] states);

        event CharacterSelectionEvent CharacterSelectionEvent;

        event CharacterStateChangedEvent CharacterStateChangedEvent;

        event CharacterEnteredRoomEvent CharacterEnteredRoomEvent;

        event CharacterLeavingRoomEvent CharacterLeavingRoomEvent;

        event CharacterAppearanceChangedEvent CharacterAppearanceChangedEvent;
        
        event SportsmanTypeChangedEvent SportsmanTypeChangedEvent;

        event CharacterTypeChangedEvent CharacterTypeChangedEvent;

        //-------------------------------------external events---------------------------------------------------//
        bool SelectCharacterRequest(int id);
        
        void DeselectCharacterIfSelectedRequest(int id);
        
        void DeselectCharacterIfSelectedRequest();

        bool MoveCharacterRequest(int id, RoomCoordinates coords);

        /// <summary>
        /// The nullable return means null is a possible result for an id.
        /// </summary>
        QuestStage? GetQuestStage(int id);

        void KillCharacterRequest(int id);

        bool KickRequest(int id);
        
        bool ClaimQuestRequest(int id);

        //-------------------------------------Presentation events---------------------------------------------------//
        void SetCharactersSelectionMode(bool allowSelection);

        /// <summary>
        /// Fully qualified as Data.Cost to use the Cost type from the data namespace.
        /// </summary>
        Data.Cost SkipCostForAllVisitors { get; }
        
        void SetPersonName(int id, string name);
        bool SkipAll();
    }
}
