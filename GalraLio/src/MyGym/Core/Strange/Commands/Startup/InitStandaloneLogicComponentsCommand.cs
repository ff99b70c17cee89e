/*
 * Startup step that initializes the logic guard, the FacebookBonusListener and messaging, in that
 * order. It then chooses a mode-specific initializer from PersistentCore.gameMode. Main game mode
 * gets MainModeInitializer, which prepares the shop logic; any other mode gets
 * DemoModeInitializer, which does nothing.
 */
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logics;
using GalraLio.MyGym.Network.Messages;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using Logger = UnityEngine.Debug;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitStandaloneLogicComponentsCommand : Command
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public LogicGuard LogicGuard { get; set; }

        [Inject]
        public FacebookBonusListener FacebookBonusListener { get; set; }

        [Inject]
        public Messaging Messaging { get; set; }

        [Inject]
        public SocialEventsRouter SocialEventsRouter { get; set; }

        public override void Execute() {
            
            LogicGuard.Init();
            FacebookBonusListener.Initialize();
            Messaging.Init();

            // The cast to Command gives both branches of the conditional a common type.
            var logicInitializer = PersistentCore.gameMode == GameMode.MainGame ? (Command)new MainModeInitializer() : new DemoModeInitializer();
            // The initializer is created with new rather than by the command binder, so its
            // [Inject] properties are set only by this call. Without it, LogicShop would stay null
            // when Prepare is called.
            Binder.injector.Inject(logicInitializer);
            logicInitializer.Execute();
        }

    }

    internal class MainModeInitializer : Command
    {
        [Inject]
        public LogicShop LogicShop { get; set; }

        public override void Execute() {
            LogicShop.Prepare();
        }
    }

    internal class DemoModeInitializer : Command
    {
        public override void Execute() {
        }
    }
}
