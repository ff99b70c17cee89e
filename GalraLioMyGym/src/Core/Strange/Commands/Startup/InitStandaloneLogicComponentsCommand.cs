/*
 * Initializes standalone logic at startup. It starts LogicGuard and the Facebook bonus listener,
 * then runs the main-mode or the demo-mode initializer depending on Game.IsInMainMode. Last, it
 * injects and prepares each logic initializer from GameContextInstallersHolder in list order.
 */
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logics;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Modules;
using strange.extensions.command.impl;
using strange.extensions.injector.api;

// ReSharper disable once CheckNamespace

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitStandaloneLogicComponentsCommand : Command
    {
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }
        [Inject] public LogicGuard LogicGuard { get; set; }

        [Inject] public FacebookBonusListener FacebookBonusListener { get; set; }
        
        [Inject] public ISaver Saver { get; set; }

        [Inject] public GameContextInstallersHolder GameContextInstallersHolder { get; set; }
        
        [Inject] public SocialEventsRouter SocialEventsRouter { get; set; }

        [Inject] public LootboxEventsRouter LootboxEventsRouter { get; set; }

        [Inject] public SpendingEventsRouter SpendingEventsRouter { get; set; }

        public override void Execute()
        {
             LogicGuard.Init();
             FacebookBonusListener.Initialize();

            // The mode initializer is created here rather than by the command binder, so it is
            // injected by hand and executed synchronously.
            var modeHandler = Game.IsInMainMode ? (Command)new MainModeInitializer() : new DemoModeInitializer();
            // Passing false skips constructor injection, so only the [Inject] properties of the
            // already-built object are filled.
            Binder.injector.Inject(modeHandler, false);
            modeHandler.Execute();

            // Each initializer is injected just before its Prepare call, so its dependencies are
            // set when Prepare runs.
            foreach (var logicComponentInitializer in GameContextInstallersHolder.LogicInitializer)
            {
                Binder.injector.Inject(logicComponentInitializer, false);
                logicComponentInitializer.Prepare();
            }
        }
    }
}
