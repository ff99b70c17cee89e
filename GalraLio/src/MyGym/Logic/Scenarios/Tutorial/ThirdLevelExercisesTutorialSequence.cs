/*
 * Tutorial sequence for exercises at level 3. It is wanted only while the player is exactly level
 * 3 and initialises only when a Club room exists, matching the fourth-level exercises sequence.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Rooms;
    using GalraLio.MyGym.Logic.Tutorial;

    public class ThirdLevelExercisesTutorialSequence : TutorialSequence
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
                // Exact check; EquipTutorialSequence is also wanted at level 3, so both can
                // qualify at once.
                return PlayerProfile.level == 3;
            }
        }

        public override string Id
        {
            get
            {
                return "ThirdLevelExercisesTutorial";
            }
        }

        public override bool Init()
        {
            // Init fails when no Club room name is found.
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }

        #endregion
    }
}
