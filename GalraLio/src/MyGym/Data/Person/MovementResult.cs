/*
 * Possible results of a movement, with Failed as the zero default.
 */
namespace GalraLio.MyGym.Data.Person
{
	public enum MovementResult
	{
		Failed,
		Complete,
		Stopped,
		UpdatedDestination,
		Stuck,
        WrongDestination,
        NoNavMesh
	}
}
