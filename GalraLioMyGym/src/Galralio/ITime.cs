/*
 * Abstracts the clock values the game reads, so another clock can replace Unity's.
 */
namespace GalraLio
{
    public interface ITime
    {
        float deltaTime { get; }
        float realtimeSinceStartup { get; }
        int frameCount { get; }
        float timeScale { get; set; }
        float time { get; }
    }
}
