/*
 * Tutorial sequence for the juice bar feature. Init succeeds only when a JuiceBar room exists and
 * the feature is not yet usable; it then subscribes to room-unlock completion. When the juice bar
 * room finishes unlocking, LogicTutorial re-evaluates which sequences to start, and IsNeeded is
 * true once the feature reports CanUse. Both subscriptions are removed when the game mode context
 * is removed.
 */
namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    using GalraLio.MyGym.Core.Strange;
    using GalraLio.MyGym.Data.Room;
    using GalraLio.MyGym.Logic.JuiceBar.Facade;
    using GalraLio.MyGym.Logic.Rooms;
    using GalraLio.MyGym.Logic.Tutorial;

    public class JuiceBarTutorialSequence: TutorialSequence
    {
        /// <summary>
        /// Set by Init and compared against each unlocked room name.
        /// </summary>
        private string juiceBarRoomName;
        
        public override string Id { get { return "TutorSequenceJuiceBar"; } }

        public override bool IsNeeded { get { return LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse; } }
        
        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public GameModeContextRemoved GameModeContextRemoved { get; set; }

        private void OnRoomUnlock(string roomName)
        {
            if (roomName == juiceBarRoomName)
            {
                LogicTutorial.StartNeededSequences();
            }
        }

        public override bool Init()
        {
            juiceBarRoomName = RoomManager.GetRoomNameOfType(RoomType.JuiceBar);
            // Returning false here skips all subscriptions. This happens when there is no juice
            // bar room, or when the feature is already usable at init time.
            if (juiceBarRoomName == null || LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse)
            {
                return false;
            } 

            RoomManager.OnRoomUnlockComplete += OnRoomUnlock;

            // CleanUp detaches the room-unlock handler and removes itself when the context goes
            // away.
            GameModeContextRemoved.AddListener(CleanUp);

            return true;
        }

        private void CleanUp()
        {
            GameModeContextRemoved.RemoveListener(CleanUp);
            RoomManager.OnRoomUnlockComplete -= OnRoomUnlock;
        }
    }
}
