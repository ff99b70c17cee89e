/*
 * Tutorial sequence for exercises at level 4. It is wanted only while the player is exactly level
 * 4 and initialises only when a Club room exists.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Logic.Rooms;

    using TutorData = Data.DataTables;
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Tutorial;

    public class FourthLevelExercisesTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }
        [Inject]
        public LogicTutorial Tutorial { get; set; }


        #region Overrides of TutorialSequence

        public override bool IsNeeded
        {
            get
            {
                // Exact match, so players at level 3 or level 5 do not get this sequence; it is
                // only offered during level 4.
                return PlayerProfile.level == 4;
            }
        }

        public override string Id
        {
            get
            {
                return "FourthLevelExercisesTutorial";
            }
        }

        public override bool Init()
        {
            // Init returns false when no Club room is found.
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }

        #endregion
    }
}
