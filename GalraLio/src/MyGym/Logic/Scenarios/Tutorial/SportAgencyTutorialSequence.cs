/*
 * Tutorial sequence for the sport agency. It is wanted once the player reaches the agency start
 * level from balance data and the SportClub room's expand stage is above 0. It initialises only
 * when a SportClub room exists.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Logic.Rooms;

    using TutorData = GalraLio.MyGym.Data.DataTables;
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.PlayerProfile;

    public class SportAgencyTutorialSequence : TutorialSequence
    {
        private int SportAgencyStartLevel
        {
            get
            {
                // Read from the static DataTables instance.
                return GalraLio.MyGym.Data.DataTables.instance.balanceData.Agency.startLevel;
            }
        }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }
        [Inject]
        public GalraLio.MyGym.Data.DataTables DataTables { get; set; }


        public override string Id
        {
            get { return "TutorSportAgencyQuest"; }
        }

        public override bool IsNeeded
        {
            get
            {
                // Both conditions must hold. For example, with a start level of 10, a level 12
                // player whose SportClub room is at stage 0 does not qualify.
                return PlayerProfile.level >= SportAgencyStartLevel && RoomManager.GetRoomExpandStage(RoomManager.GetRoomNameOfType(RoomType.SportClub)) > 0;
            }
        }

        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.SportClub) != null;
        }
    }
}
