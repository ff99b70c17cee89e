/*
 * An addon supplies two context installers run with the injection binder, a logic initializer with
 * a Prepare step, and a priority and name.
 */
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Addons
{
	public interface IAddonInstaller
	{
		IContextInstaller AppContextInstaller { get; }
		IContextInstaller GameContextInstaller { get; }
		ILogicComponentInitializer LogicInitializer { get; }

		int Priority { get; }
		string Name { get; }
	}

	public interface IContextInstaller
	{
		void ExecuteAfterBind(IInjectionBinder injectionBinder);
	}

	public interface ILogicComponentInitializer
	{
		void Prepare();
	}
}
