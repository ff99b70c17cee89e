/*
 * Window bound to LeaderboardWindowViewModel; it reports the Leaderboard type and calls ReloadThis
 * on its view model once base Start has run.
 */
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.Windows.Levels;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    public class LeaderboardWindow : Window<LeaderboardWindowViewModel>
    {
        #region Properties
        public override WindowTypes Type => WindowTypes.Leaderboard;
        #endregion
        
        #region Protected
        protected override void Start()
        {
            base.Start();
            ViewModel.ReloadThis();
        }
        #endregion
    }
}
