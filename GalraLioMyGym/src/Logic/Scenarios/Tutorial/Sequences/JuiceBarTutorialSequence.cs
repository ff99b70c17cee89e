/*
 * Tutorial for the juice bar, needed once the juice bar feature is usable. If the feature is
 * already usable at Init, the sequence declines to start. Otherwise it listens for room unlocks,
 * and when the juice bar room unlocks it asks LogicTutorial to start needed sequences. Its
 * listeners are removed when the game mode context is removed.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class JuiceBarTutorialSequence : TutorialSequence
    {
        [Inject] public LogicJuiceBar LogicJuiceBar { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public GameModeContextRemoved GameModeContextRemoved { get; set; }

        public override string Id => "TutorSequenceJuiceBar";
        public override bool IsNeeded => LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse;

        void OnRoomUnlock(RoomType type)
        {
            if (type == RoomType.JuiceBar)
            {
                LogicTutorial.StartNeededSequences();
            }
        }

        public override bool Init()
        {
            if (LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse)
            {
                // Declining here attaches no listeners, so CleanUp has nothing to undo.
                return false;
            }

            RoomManager.OnRoomUnlockComplete += OnRoomUnlock;
            // Ties listener removal to context removal so the unlock handler does not outlive the
            // game mode.
            GameModeContextRemoved.AddListener(CleanUp);
            return true;
        }

        void CleanUp()
        {
            // CleanUp unregisters itself first so the signal does not invoke it again.
            GameModeContextRemoved.RemoveListener(CleanUp);
            RoomManager.OnRoomUnlockComplete -= OnRoomUnlock;
        }
    }
}
