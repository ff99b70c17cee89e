/*
 * Tutorial sequence for daily quests. It is wanted only at the exact player level that balance
 * data sets as the daily-quest start level, and it initialises only when a room of type Club
 * exists.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Data;
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Rooms;

    public class DailyQuestTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }
        [Inject]
        public DataTables DataTables { get; set; }


        public override string Id
        {
            get { return "TutorDailyQuests"; }
        }

        public override bool IsNeeded
        {
            get
            {
                // Equality rather than >= means a player past the start level never gets this
                // sequence: with a startLevel of 6, level 6 qualifies and level 7 does not.
                return PlayerProfile.level == DataTables.instance.balanceData.Quests.DailyQuests.startLevel;
            }
        }

        public override bool Init()
        {
            // Init fails when RoomManager finds no Club room name.
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
