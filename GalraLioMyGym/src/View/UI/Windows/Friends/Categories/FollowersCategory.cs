/*
 * Tab for players of the Followee type, whose status line compares their count with the followers
 * limit from the window's constraints.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    using Core.Network.Friends;
    using Data;
    using System.Linq;

    public class FollowersCategory : FriendsTabCategory
    {
        public FollowersCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
        {
        }

        public override FriendsTabType Type
        {
            get { return FriendsTabType.Followers; }
        }

        public override string Title
        {
            get { return Loc.Get("idFollowers"); }
        }

        public override string StatusLine
        {
            // Counts over the whole list, not the filtered one; for example, 3 followees against a
            // limit of 50 reads "3/50".
            get { return $"{Window.AllFriends.Count(model => model.Player.Type == PlayerType.Followee)}/{Window.Constraints.FollowersLimit}"; }
        }

        protected override PlayerType VisibleType => PlayerType.Followee;
        /// <summary>
        /// Raises NoFollowersYet only when no followees exist; PrepareWindow has already reset it
        /// to false.
        /// </summary>
        protected override void OnCategoryShown()
        {
            if (Window.AllFriends.Count(model => model.Player.Type == PlayerType.Followee) == 0)
            {
                Window.NoFollowersYet = true;
            }
        }
    }
}
