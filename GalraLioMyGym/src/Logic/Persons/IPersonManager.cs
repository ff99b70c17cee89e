/*
 * Declares the logic-level person registry. It creates visitors, passers-by, sportsmen, juicers
 * and trainers for a room type, and turns an existing visitor into a sportsman, juicer or trainer
 * client. It also looks up, counts, selects, moves, kicks and kills persons. Persons are held in a
 * dictionary keyed by an integer id, and the request methods also take an integer id. The alias
 * makes Person mean the Logic.Persons type in this file, since the Data.Person namespace is also
 * imported.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;
using Person = GalraLio.MyGym.Logic.Persons.Person;
using static GalraLio.MyGym.Data.Person.PersonAppearance;

namespace GalraLio.MyGym.Logic.Persons
{
    public interface IPersonManager
    {
        bool hasSelection { get; }
        IDictionary<int, Person> persons { get; }

        int selectedCharacterId { get; }

        int sportsmenCapacityLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Exercises have two skip settings and skipping everything has a third; which one applies
        /// is left to the caller.
        /// </summary>
        ISkipSettings ExerciseSkipSettings { get; }
        ISkipSettings ExerciseSkipSettingsNoFree { get; }
        ISkipSettings SkipAllSkipSettings { get; }

        /// <summary>
        /// spawnZoneName and predefined default to null when omitted; predefined carries the
        /// visitor quest objective data the caller supplies.
        /// </summary>
        PersonVisitor CreateVisitor(RoomType roomName,
            Person.EntranceMode entranceMode, string spawnZoneName = null,
            List<VisitorQuestObjectiveData> predefined = null);

        PersonPasserby CreatePasserby(RoomType roomName,
            Person.EntranceMode entranceMode, string spawnZoneName = null);

        /// <summary>
        /// This overload and the next differ only in how the look is given: a Gender alone, or a
        /// full PersonAppearance.
        /// </summary>
        PersonSportsman CreateSportsman(RoomType roomName,
            Person.EntranceMode entranceMode, SportsmanType sportsmanType, Gender gender,
            string name = null, string spawnZoneName = null);

        PersonSportsman CreateSportsman(RoomType roomName,
            Person.EntranceMode entranceMode, SportsmanType sportsmanType, PersonAppearance appearance,
            string name = null, string spawnZoneName = null);

        PersonJuicer CreateJuicer(RoomType roomName,
            Person.EntranceMode entranceMode, string spawnZoneName = null);

        PersonTrainer CreateTrainer(RoomType roomName,
            Person.EntranceMode entranceMode, string name, string spawnZoneName = null);

        /// <summary>
        /// unique is true unless the caller passes false.
        /// </summary>
        string GenerateRandomName(Gender gender, bool unique = true);

        /// <summary>
        /// Each Became method takes an existing visitor and returns a person of the new kind for
        /// newRoomName; BecameTrainerClient is the only one without an entrance mode.
        /// </summary>
        PersonSportsman BecameSportsman(PersonVisitor visitor, SportsmanType sportsmanType, RoomType newRoomName,
            Person.EntranceMode entranceMode);

        PersonJuicer BecameJuicer(PersonVisitor visitor, RoomType newRoomName,
            Person.EntranceMode entranceMode);

        PersonTrainerClient BecameTrainerClient(PersonVisitor visitor, RoomType newRoomName);

        void SetCharactersSelectionMode(bool allowSelection);

        Person GetPerson(int id);
        
        int GetCharactersCount(System.Type personType = null,
            string roomName = null, params PersonState[] states);

        void DeselectCharacterIfSelectedRequest(int id);

        bool SelectCharacterRequest(int id);

        bool MoveCharacterRequest(int id, RoomCoordinates coords);

        
        QuestStage? GetQuestStage(int id);
        
        bool KickRequest(int id);

        void KillCharacterRequest(int id);
        
        bool ClaimQuestRequest(int id);
        /// <summary>
        /// Overload that takes the Person itself instead of its id.
        /// </summary>
        bool ClaimQuestRequest(Person person);
        
        /// <summary>
        /// Takes the person, the equipment, the exercise and who started it, and returns whether
        /// the request was accepted.
        /// </summary>
        bool UseEquipmentRequest(Person person, Equipment equipment, Data.Exercise exercise,
            ExerciseInitiator initiator);
        
        IEnumerable<PersonSportsman> GetSportsmen();
        /// <summary>
        /// Here roomName is a string, while GetSportsman takes a RoomType; sportsmanType is
        /// nullable in both.
        /// </summary>
        int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null,
            params PersonState[] states);
        /// <summary>
        /// RoomType.Invalid is the default and stands for any room.
        /// </summary>
        PersonSportsman GetSportsman(SportsmanType? sportsmanType,
            RoomType roomName = RoomType.Invalid, params PersonState[] states);
        int RemoveSportsmen(SportsmanType sportsmanType, int count);
        /// <summary>
        /// appearance is passed by ref, so the implementation can change the caller's variable
        /// directly for the given sportsman type.
        /// </summary>
        void UpdateSportsmanAppearance(ref PersonAppearance appearance, SportsmanType sportsmanType);
        PersonAppearance GetTrainerAppearance(int trainerIdx);
    }
}
