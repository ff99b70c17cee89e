namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// The Unity Ads game id of the platform the game runs on.
    /// </summary>
    public interface IUnityAdsIdProvider
    {
        string UnityAdsId { get; }
    }
}
