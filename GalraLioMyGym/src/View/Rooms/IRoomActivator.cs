using GalraLio.MyGym.Data;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.View.Rooms
{
    public interface IRoomActivator
    {
        /// <summary>
        /// Set-only; the activator drives this view.
        /// </summary>
        RoomView View { set; }

        /// <summary>
        /// Calls views SetActiveState, but perserving the state when global view is used to deactivate the room
        /// </summary>
        void SetActiveState(bool active);
    }
}
