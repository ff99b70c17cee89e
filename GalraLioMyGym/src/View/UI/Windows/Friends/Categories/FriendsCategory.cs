/*
 * Tab for players of the Friend type with an empty status line; when shown, it decides whether the
 * window should treat Facebook as connected.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    using Core.Network.Friends;
    using Core.Social;
    using Core.Social.Networks;
    using Data;

    public class FriendsCategory : FriendsTabCategory
    {
        public FriendsCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
        {
        }

        public override FriendsTabType Type
        {
            get { return FriendsTabType.Friends; }
        }

        public override string Title
        {
            get { return Loc.Get("idFriendsHeader"); }
        }

        public override string StatusLine
        {
            get { return ""; }
        }

        protected override PlayerType VisibleType => PlayerType.Friend;

        protected override void OnCategoryShown()
        {
            Debug.LogWarning($"Opening window with friends, fb state {Window.SocialManager.Get<FacebookNetwork>().State}");
            // Counts as connected unless the internet is up and the game is in main mode; in that
            // case only a LoggedInAndSynced Facebook state counts. For example, being offline
            // gives true, while being online in main mode and not synced gives false.
            Window.IsFacebookConnected = !(!Window.InternetUnavailable && Window.Game.IsInMainMode) || Window.SocialManager.Get<FacebookNetwork>().State == SocialNetworkState.LoggedInAndSynced;
        }
    }
}
