/*
 * A tutorial sequence that counts as needed only while the player's level equals the daily quest
 * start level from balance data; with a start level of 5, level 5 needs it and level 6 does not.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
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
            get { return PlayerProfile.level == DataTables.instance.balanceData.Quests.DailyQuests.startLevel; }
        }
    }
}
