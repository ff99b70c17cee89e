/*
 * Room manager that adds nothing to the shared base behaviour.
 */
namespace GalraLio.MyGym.Logic.Rooms.Facade
{
	public class LogicRoomManagerDemo : LogicRoomManagerBase
    {
    }
}
