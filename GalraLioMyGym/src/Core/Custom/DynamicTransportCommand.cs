/*
 * When executed, dispatches this command's ToString() result on the injected InstallModuleChannel.
 */
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Custom
{
    public class DynamicTransportCommand : Command
    {
        [Inject]
        public InstallModuleChannel channel { get; set; }

        public override void Execute()
        {
            channel.Dispatch(ToString());
        }
    }
}
