/*
 * Sport agency tutorial, needed once the player reaches the agency start level from the balance
 * data and the sport club has been expanded at least once.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class SportAgencyTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public DataTables DataTables { get; set; }


        public override string Id => "TutorSportAgencyQuest";
        private int SportAgencyStartLevel => DataTables.instance.balanceData.Agency.startLevel;
        /// <summary>
        /// Both conditions must hold; for example, with start level 7, a level-9 player still waits
        /// until ExpandLevel exceeds 0.
        /// </summary>
        public override bool IsNeeded => PlayerProfile.level >= SportAgencyStartLevel && RoomManager.Get<SportClubRoom>().ExpandLevel > 0;
        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.SportClub) != null;
        }
    }
}
