/*
 * Tutorial for unlocking the sport club, needed while the club is unexpanded and the player has
 * reached its next expand level. Init refuses when the room is missing or already expanded.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class UnlockSportClubTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }

        private string sportClubRoomName;

        public override string Id => "TutorSequenceSportClubUnlock";

        /// <summary>
        /// If GetNextExpandLevel returns 6, a player at level 6 or higher qualifies while the
        /// expand level is still 0.
        /// </summary>
        public override bool IsNeeded => RoomManager.Get<SportClubRoom>().ExpandLevel == 0 && PlayerProfile.level >= RoomManager.Get(RoomType.SportClub).GetNextExpandLevel();

        public override bool Init()
        {
            sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
            if (sportClubRoomName == null)
            {
                return false;
            }

            // An already expanded club skips this sequence at Init, whatever IsNeeded would report
            // later.
            if (RoomManager.Get<SportClubRoom>().ExpandLevel > 0)
            {
                return false;
            }

            return true;
        }
    }
}
