/*
 * The friends list window; it copies the tab and scroll lock from its options into its view model,
 * opening on the Friends tab by default.
 */
using strange.extensions.mediation.impl;
using System;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Friends
{
    public class FriendsWindow : Window<FriendsWindowViewModel, FriendWindowOptions>
    {
        public override WindowTypes Type => WindowTypes.FriendsList;
        protected override FriendWindowOptions DefaultOptions => new FriendWindowOptions() { Category = FriendsTabType.Friends };
        protected override void ParseOptions(FriendWindowOptions options)
        {
            Debug.Log($"Parsing optins...{options.Category}");
            // The tab enum is stored as its underlying integer value.
            ViewModel.CurrentTab = (Int32)options.Category;
            ViewModel.ScrollLocked = options.LockScroll;
        }
    }
}
