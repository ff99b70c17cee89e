/*
 * Tutorial sequence for buying equipment. It is wanted from player level 3 upward and initialises
 * only when a Club room exists.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.PlayerProfile;
    using GalraLio.MyGym.Logic.Rooms;

    public class EquipTutorialSequence:TutorialSequence
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }


        public override bool IsNeeded
        {
            get
            {
                // Inclusive threshold: level 3 and every higher level qualify.
                return PlayerProfile.level >= 3;
            }
        }

        public override string Id
        {
            get
            {
                return "TutorBuyEquipQuest";
            }
        }

        public override bool Init()
        {
            // Init fails when RoomManager returns no Club room name.
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
