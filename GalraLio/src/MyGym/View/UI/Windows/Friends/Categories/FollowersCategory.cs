/*
 * Defines the tab category that lists players of type Followee. It supplies its tab type and
 * localized title and shows a count against the window's followers limit; when shown, it flags the
 * window if that list is empty.
 */
using System.Linq;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    /// <summary>
    /// Implements Followers category, it shows friends - followees.
    /// </summary>   
    public class FollowersCategory : FriendsTabCategory
    {
        public FollowersCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
        {
        }

        public override FriendsTabType Type
        {
            get
            {
                return FriendsTabType.Followers;
            }
        }

        public override string Title
        {
            get
            {
                return Loc.Get("idFollowers");
            }
        }

        public override string StatusLine
        {
            get
            {
                // Counted afresh over all of the window's friends on every read. Example: 3
                // followees with a limit of 50 gives "3/50", and the text does not clamp a count
                // above the limit.
                var totalCount = Window.AllFriends.Count(model => model.Player.Type == PlayerType.Followee);

                return string.Format("{0}/{1}", totalCount, Window.Constraints.FollowersLimit);
            }
        }

        protected override PlayerType VisibleType
        {
            get
            {
                return PlayerType.Followee;
            }
        }

        protected override void OnCategoryShown()
        {
            // Same count as the status line; NoFollowersYet is only raised here and never set back
            // to false by this method.
            var totalCount = Window.AllFriends.Count(model => model.Player.Type == PlayerType.Followee);

            if (totalCount == 0)
            {
                Window.NoFollowersYet = true;
            }
        }
    }
}
