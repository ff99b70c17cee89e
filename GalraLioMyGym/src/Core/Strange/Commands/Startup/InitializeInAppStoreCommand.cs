/*
 * Calls Init on the injected in-app store, and LaunchGameCommand later waits until the store
 * reports IsInitialized unless the server API is offline.
 */
using GalraLio.MyGym.Core.IAP;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitializeInAppStoreCommand : Command
    {
        [Inject] public IIapStore IapStore { get; set; }

        public override void Execute()
        {
            IapStore.Init();
        }
    }
}
