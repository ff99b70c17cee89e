/*
 * Sets up advertising at startup, in main mode only. It passes the player's level and in-app
 * purchase count to the Advertisements singleton and injects each ad network. It then initializes
 * ads with the saved advertising data and the user's consent to personal data processing, and
 * reports the same purchase count to analytics.
 */
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;
using strange.extensions.command.impl;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class InitAdvertisementsCommand : Command
    {
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }
        [Inject] public MyGym.Core.Analytics.IAnalytics Analytics { get; set; }
        [Inject] public IUserLegal UserLegal { get; set; }
		[Inject] public InAppPurchasesProcessor PurchasesProcessor { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        public override void Execute()
        {
			// With no Advertisements instance or outside main mode, nothing is set up, including
			// the analytics purchase count.
			if (Advertisements.Advertisements.instance == null || !Game.IsInMainMode)
				return;

			Advertisements.Advertisements.instance.SetupCurLevel(PlayerProfile.level);
			Advertisements.Advertisements.instance.SetupInAppsCount (PurchasesProcessor.persistentData.PurchaseHistory.Count);

			// Networks are injected before Init runs, so their dependencies are already set by
			// then.
			foreach (var network in Advertisements.Advertisements.instance.Networks)
				Binder.injector.Inject(network);
			Advertisements.Advertisements.instance.Init(PlayerProfile.adverticementsData, UserLegal.HasGivenConsentToProcessPersonalData);

			Analytics.SetInAppsCount (PurchasesProcessor.persistentData.PurchaseHistory.Count);
        }
    }
}
