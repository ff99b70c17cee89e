/*
 * Declares a tutorial needed only while the player is exactly level 3, and started only when a
 * Club room exists.
 */
using LumenWorks.Framework.IO.Csv;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class ThirdLevelExercisesTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public LogicTutorial Tutorial { get; set; }
        /// <summary>
        /// Exact match, so reaching level 4 ends its need; the level-4 sequence takes over.
        /// </summary>
        public override bool IsNeeded => PlayerProfile.level == 3;
        public override string Id => "ThirdLevelExercisesTutorial";

        public override bool Init()
        {
            return RoomManager.GetRoomNameOfType(RoomType.Club) != null;
        }
    }
}
