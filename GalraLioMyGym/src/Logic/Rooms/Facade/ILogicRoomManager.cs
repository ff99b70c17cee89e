namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    /// <summary>
    /// The room facade under the name the game context binds it by; the facade itself is
    /// IRoomManager (LogicRoomManagerBase).
    /// </summary>
    public interface ILogicRoomManager : IRoomManager
    {
    }
}
