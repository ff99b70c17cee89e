/*
 * Has the injector resolve the GymSwitcher, social manager and friends manager bindings when this
 * command runs. Execute adds no further work of its own.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Logic.Core;
using strange.extensions.command.impl;
using Logger = UnityEngine.Debug;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class SetupGlobalComponentsCommand : Command
    {

        [Inject]
        public GymSwitcher GymSwitcher { get; set; }

        [Inject]
        public ISocialManager SocialManager { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        public override void Execute() {
        }
    }    
}
