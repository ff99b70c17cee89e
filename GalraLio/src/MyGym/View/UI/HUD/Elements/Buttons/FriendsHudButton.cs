/*
 * A HUD button that opens the friends list and is enabled only when the profile reports friends
 * available.
 */
using System;
using strange.extensions.context.api;
using GalraLio.MyGym.Logic.GameEvents;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class FriendsHudButton : HudWindowOpener
    {
        /// <summary>
        /// Set by StrangeIoC injection; CanBeEnabled reads it, so it must be filled first.
        /// </summary>
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }
  
        protected override bool CanBeEnabled => PlayerProfile.friendsAvailable;

        public override WindowTypes Type { get { return WindowTypes.FriendsList; } }
        
    }
}
