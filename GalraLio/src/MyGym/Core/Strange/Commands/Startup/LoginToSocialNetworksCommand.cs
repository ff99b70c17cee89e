/*
 * Initializes the social manager and then the friends manager, in that order. Execute is async
 * void and never calls Retain, so Strange counts the command as done at the first await, and the
 * friends manager starts only later.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class LoginToSocialNetworksCommand : Command
    {
        [Inject]
        public ISocialManager SocialManager { get; set; }
        [Inject]
        public IFriendsManager FriendsManager { get; set; }
        
        public override async void Execute() {
            await SocialManager.InitializeAsync();

            // Initialize also starts the periodic friends refresh (the in-game friend jobs).
            FriendsManager.Initialize();
        }
    }
}
