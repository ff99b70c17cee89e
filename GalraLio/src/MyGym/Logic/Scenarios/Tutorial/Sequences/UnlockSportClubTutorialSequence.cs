/*
 * Tutorial sequence for the sport club room. Init finds the room of the sport club type and
 * refuses to start if there is none or it has already been expanded. IsNeeded then checks that the
 * room is still at stage zero and that the player level has reached the next expansion's unlock
 * level.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Trainers.Facade;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class UnlockSportClubTutorialSequence : TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        /// <summary>
        /// Only Init sets this, so IsNeeded reads a null room name until Init has run.
        /// </summary>
        private string sportClubRoomName;

        public override string Id => "TutorSequenceSportClubUnlock";

        public override bool IsNeeded =>
            RoomManager.GetRoomExpandStage(sportClubRoomName) == 0 &&
            PlayerProfile.level >= RoomManager.GetNextExpandUnlockLevel(sportClubRoomName);

        public override bool Init()
        {
            sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
            if (sportClubRoomName == null)
                return false;

            if (RoomManager.GetRoomExpandStage(sportClubRoomName) > 0)
                return false;

            return true;
        }
    }
}
