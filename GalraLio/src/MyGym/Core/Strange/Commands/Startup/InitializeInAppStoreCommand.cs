/*
 * Initializes the injected in-app store. The command does not retain itself, so anything Init
 * starts asynchronously is not awaited by the sequence.
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using IAP;
    using strange.extensions.command.impl;

    public class InitializeInAppStoreCommand : Command
    {
        #region Injection
        [Inject]
        public IInAppStore InAppStore { get; set; }
        #endregion // Injection

        public override void Execute()
        {
            InAppStore.Init();
        }
    }
}
