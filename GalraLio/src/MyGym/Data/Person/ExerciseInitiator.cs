/*
 * Exercise initiator kinds, with Player as the zero default.
 */
namespace GalraLio.MyGym.Data.Person
{
	public enum ExerciseInitiator
	{
		Player,
		Trainer,
        Auto,
        DebugAutoPlay
	}
}
