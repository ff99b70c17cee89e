/*
 * Timing choices for a save: this frame, soon or immediately.
 */
namespace GalraLio.MyGym.Logic.Core.Saves
{
	public enum SaveType
	{
		OnThisFrame,
		Soon,
		Immediate
	}
}
