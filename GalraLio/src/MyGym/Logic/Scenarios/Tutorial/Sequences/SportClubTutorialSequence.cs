/*
 * Tutorial sequence for opening the sport club. Init stores the SportClub room name and subscribes
 * to room-unlock completion. When that room unlocks, LogicTutorial.StartNeededSequences re-checks
 * IsNeeded, which holds only while the room's expand stage is exactly 1. Removing the game mode
 * context detaches both listeners.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    using GalraLio.MyGym.Core.Strange;
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.Rooms;
    using GalraLio.MyGym.Logic.Tutorial;

    public class SportClubTutorialSequence:TutorialSequence
    {
        private string sportClubRoomName;

        public override string Id { get { return "TutorSequenceSportClubOpen"; } }

        public override bool IsNeeded
        {
            // Relies on Init having set sportClubRoomName; before Init runs, null is passed to
            // GetRoomExpandStage.
            get { return RoomManager.GetRoomExpandStage(sportClubRoomName) == 1; }
        }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public GameModeContextRemoved GameModeContextRemoved { get; set; }

        private void OnRoomUnlock(string roomName)
        {
            if (roomName == sportClubRoomName)
            {
                LogicTutorial.StartNeededSequences();
            }
        }

        public override bool Init()
        {
            sportClubRoomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
            // With no SportClub room, init fails and nothing is subscribed.
            if (sportClubRoomName == null)
            {
                return false;
            }
            RoomManager.OnRoomUnlockComplete += OnRoomUnlock;
            GameModeContextRemoved.AddListener(CleanUp);
            return true;
        }

        private void CleanUp()
        {
            // CleanUp removes its own listener as well, so it runs only once per context removal.
            GameModeContextRemoved.RemoveListener(CleanUp);
            RoomManager.OnRoomUnlockComplete -= OnRoomUnlock;
        }
    }
}
