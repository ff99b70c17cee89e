/*
 * A tutorial sequence gated by two injected services: IsNeeded reads the player level on each
 * evaluation, and Init only checks whether a Club room name exists.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    /// <summary>
    /// Runs from level 3 upwards, and only when a gym room exists.
    /// </summary>
    public class EquipTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        /// <summary>
        /// Uses &gt;=, so levels 3, 4 and above all qualify.
        /// </summary>
        public override bool IsNeeded => PlayerProfile.level >= 3;
        public override string Id => "TutorBuyEquipQuest";

        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
