/*
 * Declares frame timing values; only timeScale can be set through it.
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
