/*
 * The categories of the Santa window: decor, interior and two leaderboards.
 */
namespace GalraLio.MyGym.View.UI.Windows {
	public enum SantaWindowCategory {
		Decor,
		Interior,
		LeaderboardGlobal,
		LeaderboardLocal
	}
}
