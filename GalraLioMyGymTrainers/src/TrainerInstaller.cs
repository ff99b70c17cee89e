/*
 * Plugs the trainer addon into the app, with each getter building a fresh installer or
 * initializer. The app installer registers TrainerIdleReward for configuration. The game installer
 * binds LogicIdleTrainer as a singleton and names the trainer tutorials folder, and the
 * initializer prepares that injected instance.
 */
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Modules;

namespace GalraLio.MyGym.Trainers
{
  public sealed class TrainerInstaller : IAddonInstaller
  {
    public IContextInstaller AppContextInstaller => new AppInstaller();

    public GameContextInstaller GameContextInstaller => new GameInstaller();

    public ILogicComponentInitializer LogicInitializer => new TrainerInitializer();

    public Priority Priority => (Priority)100;

    public string Name => "MyGym.Trainer";

    private class AppInstaller : AppContextInstaller
    {
      protected override void ExecuteAfterBind() {
        RegisterObjectToConfigure<Data.Person.TrainerIdleReward>();
      }
    }

    private sealed class GameInstaller : GameContextInstaller
    {
      protected override string TutorialsFolder => "Tutorials.Trainer";

      protected override void InstallSharedComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.command.api.ICommandBinder commandBinder)
      {
        // The singleton binding lets the command, the view models and the initializer share one
        // instance, and with it RewardCoins and the delayed reward id.
        injectionBinder.Bind<Idle.Logic.LogicIdleTrainer>().ToSingleton();
      }
    }

    public sealed class TrainerInitializer : ILogicComponentInitializer
    {
      [Inject]
      public Idle.Logic.LogicIdleTrainer IdleTrainer { private get; set; }

      public void Prepare() {
        IdleTrainer.Prepare();
      }
    }
  }
}
