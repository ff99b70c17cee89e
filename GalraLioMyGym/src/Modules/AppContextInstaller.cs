/*
 * Base for app-context installers: ExecuteAfterBind keeps the binder, then runs a subclass hook
 * that can use RegisterObjectToConfigure to bind, inject and register configurable objects.
 */
namespace GalraLio.MyGym.Modules
{
    using Data.RemoteConfiguration;
    using strange.extensions.command.api;
    using strange.extensions.injector.api;

    public abstract class AppContextInstaller : IContextInstaller
	{
		[Inject]
		public IConfigurableProvider ConfigurableProvider { get; set; }

		protected IInjectionBinder InjectionBinder;

		public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
		{
			// Stored first because RegisterObjectToConfigure, called from the hook, reads it.
			InjectionBinder = injectionBinder;

			ExecuteAfterBind();
		}

		protected virtual void ExecuteAfterBind()
		{ }

		protected T RegisterObjectToConfigure<T>() where T : new()
		{
			T instance = new T();
			InjectionBinder.Bind<T>().ToValue(instance).CrossContext();
			InjectionBinder.injector.Inject(instance, false);
			ConfigurableProvider.AddObjectToConfigure(instance);

			return instance;
		}
	}
}
