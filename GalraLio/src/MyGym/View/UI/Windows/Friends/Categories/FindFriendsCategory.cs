/*
 * Defines the tab category for suggested strangers. It reports its tab type and localized title,
 * and builds a status line that counts down to the friends manager's next refresh. When shown, it
 * flags the window if no strangers are listed.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    /// <summary>
    /// FindFriends category. It shows suggested players (strangers).
    /// </summary>   
    public class FindFriendsCategory : FriendsTabCategory
    {
        public FindFriendsCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
        {
        }

        public override FriendsTabType Type
        {
            get
            {
                return FriendsTabType.FindFriends;
            }
        }

        public override string Title
        {
            get
            {
                return Loc.Get("idFindFriends");
            }
        }

        public override string StatusLine
        {
            get
            {
                // NextRefreshTime is compared with UtcNow, so it is treated as a UTC moment; once
                // that moment has passed, only an ellipsis is shown.
                var nextRefresh = Window.FriendsManager.NextRefreshTime;
                if (nextRefresh < DateTime.UtcNow)
                {
                    return "...";
                }

                // Example: a refresh 90 seconds ahead gives a remaining TimeSpan of 1:30, which
                // PrintHelper formats after the localized prefix; UtcNow is read again here, so
                // the span is measured a little after the check.
                return string.Format("{0} {1}", Loc.Get("sportAgencyRefresh"), PrintHelper.ToShortTimeString(nextRefresh - DateTime.UtcNow));
            }
        }

        protected override PlayerType VisibleType
        {
            get
            {
                return PlayerType.Stranger;
            }
        }

        protected override void OnCategoryShown()
        {
            // The flag is only raised when no strangers are listed; this method never sets it back
            // to false.
            var totalCount = Window.AllFriends.Count(model => model.Player.Type == PlayerType.Stranger);

            if (totalCount == 0)
            {
                Window.NoMoreFriendSuggestions = true;
            }
        }
    }
}
