/*
 * Platform-specific hook with a single parameterless call to open the store.
 */
namespace GalraLio.MyGym.Core.PlatformSpecific
{
	public interface IStoreOpener
	{
		void OpenStore();
	}
}
