/*
 * Holds the startup sequence until every room's view reports ready, after announcing the
 * BuildingRooms loading step. The retained command checks all rooms again after each await and
 * releases once none is still loading. With no rooms at all, it releases on the first check.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rooms.Facade;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using System.Linq;

    public class WaitForSceneBuildCompletionCommand : Command
    {
        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public PerformingLoadingStep PerformingLoadingStep { get; set; }

        public override async void Execute()
        {
            PerformingLoadingStep.Dispatch(LoadingStep.BuildingRooms);
            Retain();
            while (SomeRoomsAreStillLoading())
            {
                await 0;
            }
            Release();
        }

        private bool SomeRoomsAreStillLoading()
        {
            return RoomManager.AllRooms.Any(room => !RoomManager.GetView(room.Type).IsReady);
        }
    }
}
