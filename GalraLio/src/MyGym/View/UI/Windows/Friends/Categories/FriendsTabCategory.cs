/*
 * Base class for the friends-window tabs. Each subclass supplies a tab type, a title, a status
 * line and the player type it shows. PrepareWindow pushes the filtered friend list and default
 * flags into the shared view model, then calls the OnCategoryShown hook.
 */
using System.Linq;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    public abstract class FriendsTabCategory
    {
        protected FriendsWindowViewModel Window;

        public abstract FriendsTabType Type { get; }
        public abstract string Title { get; }
        public abstract string StatusLine { get; }
        protected abstract PlayerType VisibleType { get; }

        public FriendsTabCategory(FriendsWindowViewModel friendsWindowViewModel)
        {
            Window = friendsWindowViewModel;
        }

        public List<FriendViewModel> Filter(List<FriendViewModel> friends)
        {
            // Returns a new list of the friends whose player type equals VisibleType, in their
            // input order.
            return friends.Where(model => model.Player.Type == VisibleType).ToList();
        }

        public virtual void PrepareWindow()
        {
            Window.RefreshVisibleItems(Filter(Window.AllFriends));
            // These flags are reset to the same defaults each time a tab is shown. Subclasses
            // change them by overriding PrepareWindow or OnCategoryShown.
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
