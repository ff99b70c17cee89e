using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// A person on screen as the destination converters and dialogs see it: where it stands and
    /// how it walks on the navigation mesh.
    /// </summary>
    public interface IPersonView
    {
        Vector3 Position { get; }
        float NavigationAgentRadius { get; }
        int NavigationAreaMask { get; }
        Vector3 ConvertRoomCoordinatesToWorldPoint(RoomCoordinates coordinates);
    }
}
