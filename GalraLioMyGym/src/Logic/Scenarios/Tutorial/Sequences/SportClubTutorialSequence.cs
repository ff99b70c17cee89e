/*
 * Tutorial for the opened sport club, needed when the club's expand level is exactly 1. Init fails
 * when no sport club room name exists; otherwise it subscribes to room unlocks. A sport club
 * unlock asks LogicTutorial to start needed sequences, and the listeners are removed with the game
 * mode context.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class SportClubTutorialSequence : TutorialSequence
    {
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }

        private string sportClubRoomName;

        public override string Id => "TutorSequenceSportClubOpen";

        /// <summary>
        /// Expand level 0 or 2 and above both make this sequence not needed.
        /// </summary>
        public override bool IsNeeded => RoomManager.Get<SportClubRoom>().ExpandLevel == 1;

        void OnRoomUnlock(RoomType type)
        {
            if (type == RoomType.SportClub)
            {
                LogicTutorial.StartNeededSequences();
            }
        }

        public override bool Init()
        {
            // The stored name is only checked for null; nothing else in this class reads it.
            sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
            if (sportClubRoomName == null)
            {
                return false;
            }

            RoomManager.OnRoomUnlockComplete += OnRoomUnlock;
            GameModeContextRemoved.AddListener(CleanUp);
            return true;
        }

        void CleanUp()
        {
            GameModeContextRemoved.RemoveListener(CleanUp);
            RoomManager.OnRoomUnlockComplete -= OnRoomUnlock;
        }
    }
}
