// ReSharper disable once CheckNamespace
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using strange.extensions.command.impl;

    /// <summary>
    /// Runs instead of MainModeInitializer outside main mode, and its empty Execute prepares
    /// nothing.
    /// </summary>
    internal class DemoModeInitializer : Command
    {
        public override void Execute()
        {
        }
    }	
}
