/*
 * Categories of the Santa window: decor, interior, and global or local leaderboards.
 */
namespace GalraLio.MyGym.View.UI.Windows
{
	public enum SantaWindowCategory
	{
		Decor,
		Interior,
		LeaderboardGlobal,
		LeaderboardLocal
	}
}
