/*
 * Declares the first tutorial, needed only at player level 1. It keeps the base Init, which
 * returns true, so no room check applies.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class InitialTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        public override bool IsNeeded => PlayerProfile.level == 1;
        public override string Id => "TutorSequenceVisitorQuest";
    }
}
