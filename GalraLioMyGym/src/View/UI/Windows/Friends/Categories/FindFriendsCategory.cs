/*
 * Friends-window tab that lists players of the Stranger type. Its status line counts down to the
 * friends manager's next refresh, and it raises a flag when no strangers remain to suggest.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    using Core.Network.Friends;
    using Data;
    using System;
    using System.Linq;

    public class FindFriendsCategory : FriendsTabCategory
    {
        public FindFriendsCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
        {
        }

        public override FriendsTabType Type
        {
            get { return FriendsTabType.FindFriends; }
        }

        public override string Title
        {
            get { return Loc.Get("idFindFriends"); }
        }

        public override string StatusLine
        {
            get
            {
                var nextRefresh = Window.FriendsManager.NextRefreshTime;
                // Once the refresh time has passed this shows a placeholder; otherwise it shows
                // the label plus the remaining span, so a refresh 90 seconds away formats a
                // TimeSpan of 1 minute 30 seconds.
                if (nextRefresh < DateTime.UtcNow)
                {
                    return "...";
                }
                return $"{Loc.Get("sportAgencyRefresh")} {PrintHelper.ToShortTimeString(nextRefresh - DateTime.UtcNow)}";
            }
        }

        protected override PlayerType VisibleType => PlayerType.Stranger;

        /// <summary>
        /// PrepareWindow clears NoMoreFriendSuggestions first, so the flag is only true while the
        /// full list holds no strangers.
        /// </summary>
        protected override void OnCategoryShown()
        {
            if (Window.AllFriends.Count(model => model.Player.Type == PlayerType.Stranger) == 0)
            {
                Window.NoMoreFriendSuggestions = true;
            }
        }
    }
}
