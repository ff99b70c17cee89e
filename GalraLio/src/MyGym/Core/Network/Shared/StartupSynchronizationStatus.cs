/*
 * Startup sync outcome: OK, or a failure carrying continue, retry, quit or wait-forever handling.
 */
namespace GalraLio.MyGym.Core.Network.Shared
{
	public enum StartupSynchronizationStatus
	{
		OK,
		InitializationFailedContinue,
		InitializationFailedRetry,
		InitializationFailedQuit,
		InitializationFailedWaitForever
	}

}
