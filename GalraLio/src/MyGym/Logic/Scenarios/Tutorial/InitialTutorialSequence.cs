/*
 * Tutorial sequence wanted only at player level 1. It initialises only when a room of type Club
 * exists.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Rooms;

    public class InitialTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }

        #region Overrides of TutorialSequence

        public override bool IsNeeded
        {
            get
            {
                // Exact check for level 1, so once the player reaches level 2 this sequence is no
                // longer wanted.
                return PlayerProfile.level == 1;
            }
        }

        public override string Id
        {
            get
            {
                return "TutorSequenceVisitorQuest";
            }
        }

        public override bool Init()
        {
            // Init fails when RoomManager has no room name of type Club.
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }

        #endregion
    }
}
