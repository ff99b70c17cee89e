/*
 * Parameterless callback type for when an interstitial becomes available.
 */
namespace GalraLio.MyGym.Core.Advertisement
{
	public delegate void OnInterstitialAvailable();
}
