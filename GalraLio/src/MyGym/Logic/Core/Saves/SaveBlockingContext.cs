/*
 * Contexts in which saving can be blocked: initial, tutorial, trainer sequence or reloading.
 */
namespace GalraLio.MyGym.Logic.Core.Saves
{
	public enum SaveBlockingContext
	{
		Initial,
		Tutorial,
		TrainerSequence,
		Reloading
	}
}
