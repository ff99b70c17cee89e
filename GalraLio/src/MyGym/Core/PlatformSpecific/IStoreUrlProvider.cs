/*
 * Exposes a single read-only store URL string.
 */
namespace GalraLio.MyGym.Core.PlatformSpecific
{
	public interface IStoreUrlProvider
	{
		string StoreUrl { get; }
	}
}
