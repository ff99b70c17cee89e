/*
 * Defines the tab category for players of type Friend, with a localized header title and an empty
 * status line; each time it is shown, it recomputes whether the window treats the Facebook link as
 * connected.
 */
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    /// <summary>
    /// Implements Friends category, showing friend-by-FriendCode addition
    /// and your real friends list.
    /// </summary>    
    public class FriendsCategory : FriendsTabCategory
    {
        public FriendsCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
        {
        }

        public override FriendsTabType Type
        {
            get
            {
                return FriendsTabType.Friends;
            }
        }

        public override string Title
        {
            get
            {
                return Loc.Get("idFriendsHeader");
            }
        }

        public override string StatusLine
        {
            get
            {
                return string.Empty;
            }
        }

        protected override PlayerType VisibleType
        {
            get
            {
                return PlayerType.Friend;
            }
        }

        protected override void OnCategoryShown()
        {
            // Unlike the other categories, this assigns on every show, so the flag can go both
            // ways. It is true when the network is down, when the game runs in demo level, or when
            // the Facebook network from the social manager reports LoggedIn; the checks
            // short-circuit, so the social manager is not queried in the first two cases.
            Window.IsFacebookConnected = Window.InternetUnavailable
                || PersistentCore.gameMode == Logic.Core.GameMode.DemoLevel
                || Window.SocialManager.Get<Core.Social.Networks.FacebookNetwork>().State
                    == Core.Social.SocialNetworkState.LoggedIn;
        }
    }
}
