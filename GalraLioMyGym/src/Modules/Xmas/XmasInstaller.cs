/*
 * Addon entry point for Xmas. The app installer is one kept instance, while the game installer and
 * the logic initializer are created anew on every read.
 */
namespace GalraLio.MyGym.Modules.Xmas
{
    using GalraLio.MyGym.Logic.Serialization;

    public class XmasInstaller : IAddonInstaller
	{
		public IContextInstaller AppContextInstaller => appContext;
		public GameContextInstaller GameContextInstaller => new XmasGameContextInstaller();
		public ILogicComponentInitializer LogicInitializer => new XmasLogicInitializer();
		public Priority Priority => Priority.Simple; 
        public string Name => "Addons.Xmas";

        private readonly XmasAppContextInstaller appContext = new XmasAppContextInstaller();
	}
}
