/*
 * Exposes network status two ways: a cached value and a current one.
 */
namespace GalraLio.MyGym.Core.Network
{
	public interface INetworkStatusChecker
	{
		GenericNetworkStatus CachedStatus { get; }

		GenericNetworkStatus CurrentStatus { get; }
	}
}
