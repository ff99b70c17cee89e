/*
 * Prepares the main-mode logic components in a fixed order: in-app purchases, special offers,
 * news, shopping, wallet, user legal, storage and then rewarder. Injected interfaces are cast to
 * LogicComponent to reach Prepare, so a bound object that is not a LogicComponent throws
 * InvalidCastException here.
 */
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using strange.extensions.command.impl;

// ReSharper disable once CheckNamespace
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    internal class MainModeInitializer : Command
    {
        [Inject] public InAppPurchasesProcessor InAppPurchasesProcessor { get; set; }
        [Inject] public SpecialOffersProvider SpecialOffers { get; set; }
        [Inject] public SaveScheduler SaveScheduler { get; set; }
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public INewsProvider NewsProvider { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IWallet Wallet { get; set; }
        [Inject] public IUserLegal UserLegal { get; set; }
        [Inject] public IStorage Storage { get; set; }

        /// <summary>
        /// Runs only when InitStandaloneLogicComponentsCommand finds the game in main mode, and the
        /// demo path prepares none of these components.
        /// </summary>
        public override void Execute()
        {
            InAppPurchasesProcessor.Prepare();
            SpecialOffers.Prepare();
            ((LogicComponent)NewsProvider).Prepare();
            ShoppingProvider.Prepare();
            ((LogicComponent)Wallet).Prepare();
            ((LogicComponent)UserLegal).Prepare();
            ((LogicComponent)Storage).Prepare();
            ((LogicComponent)Rewarder).Prepare();
        }
    }
}
