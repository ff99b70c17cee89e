/*
 * Tells the injected room manager to start filling queues, then finishes at once.
 */
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class StartQueuesFillingStep : TutorialStep
    {
        public StartQueuesFillingStep() { }

        [Inject]
        public ILogicRoomManager RoomManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            RoomManager.StartQueuesFilling();
            Finish();
        }
    }
}
