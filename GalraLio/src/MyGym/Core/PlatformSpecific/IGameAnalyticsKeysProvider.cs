/*
 * Supplies a read-only game key and game secret pair.
 */
namespace GalraLio.MyGym.Core.PlatformSpecific
{
    public interface IGameAnalyticsKeysProvider
    {
        string GameKey { get; }
        string GameSecret { get; }
    }
}
