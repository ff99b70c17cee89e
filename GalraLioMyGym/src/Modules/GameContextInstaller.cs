/*
 * Base for game-context installers. ExecuteAfterBind runs the shared step, then either the
 * main-mode or the demo-mode step depending on the Game instance, and finally registers a
 * tutorials folder when a subclass supplies one.
 */
namespace GalraLio.MyGym.Modules
{
    using JetBrains.Annotations;
    using Logic.Scenarios.Tutorial;
    using strange.extensions.command.api;
    using strange.extensions.injector.api;

    public abstract class GameContextInstaller : IContextInstaller
	{
		[Inject]
		public ITutorialsProvider TutorialsProvider { get; set; }


		public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)	
		{
			InstallSharedComponents(injectionBinder, commandBinder);
			// Game must already be bound, because its mode is read here to pick the branch.
			if (injectionBinder.GetInstance<Logic.Core.Game>().IsInMainMode) {
				InstallMainModeComponents(injectionBinder, commandBinder);
			}
			else {
				InstallDemoModeComponents(injectionBinder, commandBinder);
			}

			if (TutorialsFolder != null)
			{
				TutorialsProvider.RegisterFolderToSearchForTutorials(TutorialsFolder);
			}
		}

		protected virtual void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
		{}

		protected virtual void InstallMainModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
		{}

		protected virtual void InstallDemoModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
		{}

		/// <summary>
		/// Null by default, which skips tutorial registration.
		/// </summary>
		[CanBeNull]
		protected virtual string TutorialsFolder => null;
	}
}
