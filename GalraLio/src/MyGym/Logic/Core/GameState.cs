/*
 * Top-level states of the game: startup, loading, in game and reloading.
 */
namespace GalraLio.MyGym.Logic.Core
{
	public enum GameState
	{
		Startup,
		Loading,
		Game,
		Reloading
	}
}
