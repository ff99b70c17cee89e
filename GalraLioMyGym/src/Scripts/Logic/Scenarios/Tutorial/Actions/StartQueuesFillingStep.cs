/*
 * Tutorial step that tells the room manager to start filling its queues, then finishes at once.
 */
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class StartQueuesFillingStep : TutorialStep
    {
        [Inject]
        public IRoomManager RoomManager { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            RoomManager.StartQueuesFilling();
            Finish();
        }
    }
}
