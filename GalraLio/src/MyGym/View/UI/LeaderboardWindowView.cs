/*
 * Base window view whose only specialization is reporting the leaderboard window type.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
	public class LeaderboardWindowView : UIBaseView
	{
		public override WindowType Type
		{
			get { return new WindowTypes.Leaderboard(); }
		}
	}
}
