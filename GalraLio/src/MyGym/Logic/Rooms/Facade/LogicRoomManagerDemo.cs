using GalraLio.MyGym.Logic.Rooms.SpawnableObject;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    /// <summary>
    /// Facade
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Logic/Rooms/Facade/Logic Room Manager Demo")]
    public class LogicRoomManagerDemo : LogicRoomManagerBase
    {
    }
}
