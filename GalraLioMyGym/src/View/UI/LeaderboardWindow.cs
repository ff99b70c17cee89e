/*
 * A window bound to LeaderboardWindowViewModel that reports a new Leaderboard as its type and,
 * once the base Start has run, tells its view model to reload.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Components;

namespace GalraLio.MyGym.View.UI
{
    public class LeaderboardWindow : Window<LeaderboardWindowViewModel>
    {
		public override WindowType Type {
            // Each read creates a fresh Leaderboard object.
            get { return new Leaderboard(); }
        }

		protected override void Start()
        {
            base.Start ();

			ViewModel.ReloadThis ();
        }
    }
}
