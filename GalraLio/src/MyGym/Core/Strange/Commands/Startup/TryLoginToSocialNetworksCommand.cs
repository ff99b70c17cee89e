/*
 * Starts the social manager asynchronously at startup and then the friends manager, skipping both
 * when the social manager already reports itself initialized.
 */
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class TryLoginToSocialNetworksCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public TryLoginToSocialNetworksCommand() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public ISocialManager SocialManager { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }
        #endregion // Injections

        #region Api
        public override async void Execute() {
            // Guards against initializing twice; the friends manager is set up only on the first
            // call.
            if ( this.SocialManager.IsInitialized ) {
                return;
            }

            await this.SocialManager.InitializeAsync();
            // Reached only after InitializeAsync completes, so the friends manager is set up once
            // the social manager is ready; if InitializeAsync throws, this line never runs.
            this.FriendsManager.Initialize();
        }
        #endregion // Api
    }
}
