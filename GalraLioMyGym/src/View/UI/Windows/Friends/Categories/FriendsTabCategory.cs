/*
 * Base for friends-window tabs. Each subclass names a tab type, a title, a status line and the one
 * player type it shows, and PrepareWindow pushes the filtered list into the shared window view
 * model.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    using Core.Network.Friends;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class FriendsTabCategory
    {
        protected readonly FriendsWindowViewModel Window;

        public FriendsTabCategory(FriendsWindowViewModel friendsWindowViewModel)
        {
            Window = friendsWindowViewModel;
        }

        public abstract FriendsTabType Type { get; }

        public abstract string Title { get; }

        public abstract string StatusLine { get; }

        protected abstract PlayerType VisibleType { get; }

        public List<FriendViewModel> Filter(List<FriendViewModel> friends)
        {
            return friends.Where(model => model.Player.Type == VisibleType).ToList();
        }

        public virtual void PrepareWindow()
        {
            // The flags are reset to their defaults before OnCategoryShown, so a subclass hook
            // sets them last and values from a previous tab don't carry over.
            Window.RefreshVisibleItems(Filter(Window.AllFriends));
            Window.IsFacebookConnected = true;
            Window.IsLoading = false;
            Window.NoFollowersYet = false;
            Window.NoMoreFriendSuggestions = false;
            OnCategoryShown();
        }

        protected virtual void OnCategoryShown()
        {
        }
    }
}
