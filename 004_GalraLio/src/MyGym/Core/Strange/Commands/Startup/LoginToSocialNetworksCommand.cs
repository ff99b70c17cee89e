using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    /// <summary>
    /// Initialises social login and then the friends manager.
    /// </summary>
    public class LoginToSocialNetworksCommand : Command
    {
        [Inject]
        public ISocialManager SocialManager { get; set; }
        [Inject]
        public IFriendsManager FriendsManager { get; set; }
        
        public override void Execute() {
            SocialManager.Initialize();

            FriendsManager.Initialize();
            // In-game friend jobs start only after the managers are initialised.
            FriendsManager.StartInGameJobs();
        }
    }
}
