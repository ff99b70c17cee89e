/*
 * Exposes one flag telling whether any tutorial is currently running.
 */
namespace GalraLio.MyGym.Core.Advertisement
{
	public interface ITutorialStateProvider
	{
		bool IsAnyTutorialRunning { get; }
	}
}
