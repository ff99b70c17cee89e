using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Strange.Commands.Game;
using GalraLio.MyGym.Core.Strange.Commands.Shop;
using GalraLio.MyGym.Core.Strange.Commands.Startup;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine.Purchasing;
using GalraLio.Utils;
using Xunit;

namespace MyGym.Tests.Jobs
{
    /// <summary>
    /// Monetisation: the in-app store, bank purchases, pending purchases, ads,
    /// special offers, Kiip offers and buying a shortfall with bucks. The store has no billing: every
    /// purchase answers unpaid, and the server verifies no receipt, unless a test sets them so; every
    /// ad shown is watched.
    /// </summary>
    [Collection("Game")]
    public class MonetisationTests
    {
        private readonly GameFixture game;

        public MonetisationTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>What a signal with two values carried each time it was dispatched while the action ran.</summary>
        private static List<(T1, T2)> Heard<T1, T2>(strange.extensions.signal.impl.Signal<T1, T2> signal, Action action)
        {
            var heard = new List<(T1, T2)>();
            Action<T1, T2> listener = (a, b) => heard.Add((a, b));
            signal.AddListener(listener);
            try
            {
                action();
            }
            finally
            {
                signal.RemoveListener(listener);
            }
            return heard;
        }

        private static List<T> Heard<T>(strange.extensions.signal.impl.Signal<T> signal, Action action)
        {
            var heard = new List<T>();
            Action<T> listener = a => heard.Add(a);
            signal.AddListener(listener);
            try
            {
                action();
            }
            finally
            {
                signal.RemoveListener(listener);
            }
            return heard;
        }

        [Fact]
        public void TheStoreStartedAtStartWithTheProductsOfTheIapTable()
        {
            var store = game.Get<IIapStore>();

            // InitializeInAppStoreCommand of the start-up sequence; the config step waited for it.
            Assert.True(store.CompletedInit && store.IsInitialized);
            Assert.True(store.GetProductInfo("bucks_pack_small", out var info) && info.availableToPurchase);
            Assert.False(store.GetProductInfo("no_such_pack", out _));
        }

        /// <summary>
        /// A tap that asks for a window drawn from a prefab: the window manager logs the request,
        /// then has no prefab to draw here (as Unity would draw it) and throws.
        /// </summary>
        private void UpToTheWindow(string window, Action tap)
        {
            int before = game.Output.Length;
            try
            {
                tap();
            }
            catch (Exception e) when (e.ToString().Contains("WindowManager.ShowWindowById"))
            {
            }
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes." + window, game.Output.Substring(before));
        }

        private static T Command<T>(IInjectionBinder binder) where T : strange.extensions.command.impl.Command, new()
        {
            var command = new T();
            binder.injector.Inject(command, false);
            return command;
        }

        /// <summary>Whether the exception came from a view that has no art to draw with here.</summary>
        private static bool Drawing(Exception e)
        {
            var inner = e is System.Reflection.TargetInvocationException t ? t.InnerException : e;
            var top = inner.StackTrace?.Split('\n').FirstOrDefault() ?? "";
            return inner is NullReferenceException && top.Contains("GalraLio.MyGym.View.");
        }

        [Fact]
        public void ABankPackGoesToTheStoreUnpaidGivesNothingPaidAndVerifiedItsBucksComeAfterItsSave()
        {
            var wallet = game.Get<IWallet>();
            var processor = game.Get<InAppPurchasesProcessor>();
            var protocol = game.Get<IShopPurchaseProtocol<InAppItem>>();
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);
            int history = processor.persistentData.PurchaseHistory.Count;
            try
            {
                // BankItemViewModel's tap: the pack and the action to run when it is over. The
                // command previews the pack with the in-app protocol, opens the in-app window and
                // buys it in the store, which answers unpaid (the user cancelled); the failure
                // reaches the game scene (PurchaseFailedCommand), which tells the window.
                var failed = Heard(game.Get<InAppTransactionFailed>(), () =>
                {
                    UpToTheWindow("InApp", () => game.Dispatch("TryToBuyInAppItem", "bucks_pack_small", "done"));
                    game.Frames(40);
                });
                Assert.Equal("bucks_pack_small", Assert.Single(failed).InAppId);
                Assert.Equal(bucks, wallet.GetAmountOf(CurrencyType.FitBucks));
                Assert.Equal(history, processor.persistentData.PurchaseHistory.Count);
                // The window, which waited for the store's answer, closes itself.
                Assert.Null(UnityEngine.Object.FindObjectOfType<InAppSuccessfulWindowViewModel>());

                // Paid (the store's test switch) and verified (the server's, set by the test's own
                // call): the purchase goes through the transactional save; the InApp window holds
                // the pack's bucks and pays them when it closes, after that save is written.
                StandardPurchasingModule.TestPurchasesSucceed = true;
                ServerReceipts("verified");
                var item = processor.FindBankShopItemByIapProductId("bucks_pack_small");
                List<Transaction> saves = null;
                var bought = Heard(game.Get<InAppTransactionSuccessful>(), () => saves = Heard(game.Get<TransactionalSaveRequested>(), () =>
                {
                    UpToTheWindow("InApp", () => game.Dispatch("TryToBuyInAppItem", "bucks_pack_small", "done"));
                    for (int i = 0; i < 300 && processor.persistentData.PurchaseHistory.Count == history; i++) game.Frames(1);
                }));
                Assert.Same(item, Assert.Single(bought));
                Assert.True(Assert.Single(saves).IsSuccessful);
                Assert.Equal("bucks_pack_small", processor.persistentData.PurchaseHistory.Last().inAppId);
                Assert.Equal(bucks, wallet.GetAmountOf(CurrencyType.FitBucks));
                UnityEngine.Object.FindObjectOfType<InAppSuccessfulWindowViewModel>().CloseWindow();
                int credited = bucks + item.Currencies.Single().Amount;
                for (int i = 0; i < 300 && wallet.GetAmountOf(CurrencyType.FitBucks) != credited; i++) game.Frames(1);
                Assert.Equal(credited, wallet.GetAmountOf(CurrencyType.FitBucks));
            }
            finally
            {
                StandardPurchasingModule.TestPurchasesSucceed = false;
                ServerReceipts("refused");
                protocol.CancelPurchase();
                // The other tests play a player who never paid (a payer is shown fewer videos).
                processor.persistentData.PurchaseHistory.RemoveRange(history, processor.persistentData.PurchaseHistory.Count - history);
                GalraLio.MyGym.Core.Advertisements.Advertisements.instance.SetupInAppsCount(history);
            }
        }

        /// <summary>The server stand-in's receipt check, set by the test's own call.</summary>
        private void ServerReceipts(string answer)
        {
            using var http = new System.Net.Http.HttpClient();
            var host = game.Get<GalraLio.MyGym.Core.Network.Core.NetworkSettings>().Data.hosts[0];
            Assert.True(http.PostAsync(host + "/test/receipts/" + answer, null).Result.IsSuccessStatusCode);
        }

        [Fact]
        public void APaidPurchaseThatTheServerDoesNotVerifyIsReportedAsAnErrorAndGivesNothing()
        {
            var wallet = game.Get<IWallet>();
            var processor = game.Get<InAppPurchasesProcessor>();
            var protocol = game.Get<IShopPurchaseProtocol<InAppItem>>();
            var modal = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Core.Strange.GlobalRoot>().GetComponentInChildren<ModalConfirmWindow>(true);
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);
            int history = processor.persistentData.PurchaseHistory.Count;
            var item = processor.FindBankShopItemByIapProductId("bucks_pack_big");
            StandardPurchasingModule.TestPurchasesSucceed = true;
            try
            {
                List<(Product, PurchaseFailureReason)> failures = null;
                var failed = Heard(game.Get<InAppTransactionFailed>(), () =>
                    failures = Heard(game.Get<PurchaseFailed>(), () =>
                    {
                        Assert.True(protocol.InitPreview(item));
                        Assert.True(protocol.ConfirmPurchase());
                        // The store answers paid; the receipt goes to the server, which answers
                        // not verified.
                        for (int i = 0; i < 300 && !game.Output.Contains("Online purchase verification failed"); i++)
                            game.Frames(1);
                        game.Frames(2);
                    }));

                // The purchase stays pending in the store; the game tells the player of an error
                // (with a way to write to support) and credits nothing.
                Assert.Equal(PurchaseFailureReason.SignatureInvalid, Assert.Single(failures).Item2);
                Assert.Same(item, Assert.Single(failed));
                Assert.True(modal.isShown || !modal.isQueueEmpty);
                Assert.Equal(bucks, wallet.GetAmountOf(CurrencyType.FitBucks));
                Assert.Equal(history, processor.persistentData.PurchaseHistory.Count);
            }
            finally
            {
                StandardPurchasingModule.TestPurchasesSucceed = false;
                protocol.CancelPurchase();
                while (modal.isShown)
                    modal.OnCancelClick();
            }
        }

        [Fact]
        public void APurchaseTheStoreStillHoldsIsBoughtAgainWhenTheGameRuns()
        {
            var store = game.Get<IIapStore>();
            var protocol = game.Get<IShopPurchaseProtocol<InAppItem>>();
            var item = game.Get<InAppPurchasesProcessor>().FindBankShopItemByIapProductId("bucks_pack_small");
            // A product of the store, as it hands one back for an earlier session's purchase.
            Product product = null;
            Heard(game.Get<PurchaseFailed>(), () =>
            {
                Assert.True(protocol.InitPreview(item));
                Assert.True(protocol.ConfirmPurchase());
                game.Frames(35);
            }).ForEach(failure => product = failure.Item1);
            Assert.NotNull(product);

            store.PendingProducts.Add(product);
            try
            {
                // CheckPendingProductCommand runs on GameStarted; here once more, with the product
                // pending. It hands the product's bank item to the bank purchase.
                var command = Command<CheckPendingProductCommand>(game.Get<IInjectionBinder>());
                var tries = Heard(game.Get<TryToBuyInAppItem>(), () =>
                {
                    command.Execute();
                    game.Frames(2);
                });

                Assert.DoesNotContain(product, store.PendingProducts);
                Assert.Same(item, Assert.Single(tries).Item1);
            }
            finally
            {
                store.PendingProducts.Remove(product);
                protocol.CancelPurchase();
            }
        }

        [Fact]
        public void ATimerSkippedWithoutAnAdCostsBucksAndIsRefusedWithout()
        {
            var wallet = game.Get<IWallet>();
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);

            // A timer that no ad may skip: the skip costs bucks (5 for 300 s at 6 a minute), and
            // is refused to a player who has none.
            var skip = game.Get<ISkipStrategy>();
            var settings = new CustomSkipSettings
            {
                AllowSkipForAdvertisement = false,
                AdvertisementPlacement = "Rewarded",
                AdvertisementSkipThreshold = 600,
                SkipCostPerMinute = 6,
            };
            Assert.Equal(SkipMode.CostOrFree, skip.GetSkipMode(settings, 300));
            wallet.Spend(new FitBucks(bucks));
            try
            {
                // Refused: the game tells the player of the missing bucks (a window with no art here).
                var refused = skip.TrySkipAsync(settings, 300, "test");
                Assert.True(refused.IsFaulted ? Drawing(refused.Exception.InnerException) : refused.Result == SkipResult.Failed);
                Assert.Equal(0, wallet.GetAmountOf(CurrencyType.FitBucks));
                wallet.Add(new FitBucks(7));
                Assert.Equal(SkipResult.Skipped, skip.TrySkipAsync(settings, 300, "test").Result);
                Assert.Equal(2, wallet.GetAmountOf(CurrencyType.FitBucks));
            }
            finally
            {
                wallet.Spend(new FitBucks(wallet.GetAmountOf(CurrencyType.FitBucks)));
                wallet.Add(new FitBucks(bucks));
            }
        }

        [Fact]
        public void TheAdsStartWithAVideoAndAPromoReadyAndTheNetworkShowsNoInterstitial()
        {
            var ads = GalraLio.MyGym.Core.Advertisements.Advertisements.instance;
            var logic = game.Get<LogicAdvertisements>();
            // InitAdvertisementsCommand, of the game scene's start after the legal check: the
            // networks get their ids from the platform and start with the player's level.
            Command<InitAdvertisementsCommand>(game.Get<IInjectionBinder>()).Execute();
            game.Frames(1);

            Assert.NotNull(ads);
            Assert.True(ads.IsRewardedVideoAvailable("Rewarded", true));
            // The Unity Ads network (UnityAdsScript) offers no interstitial.
            Assert.False(ads.IsInterstitialAvailable("FriendVisit"));
            Assert.False(ads.ShowInterstitial("FriendVisit"));
            Assert.False(logic.RequestShowInterstitial("FriendVisit"));
            // A promo is shown and ends on a later frame.
            var promo = logic.ShowPromoAsync("Promo");
            Assert.False(promo.IsCompleted);
            game.Frames(2);
            Assert.True(promo.IsCompleted);
        }

        /// <summary>The starter offer, which the level-up to 5 starts.</summary>
        private SpecialOffer StarterOffer()
        {
            var provider = game.Get<SpecialOffersProvider>();
            var offer = provider.GetAvailableOffersByType(OfferType.Generic).OfType<SpecialOffer>().FirstOrDefault(o => o.Id == "offer_starter");
            if (offer == null)
            {
                // The level-up to 5, as the profile announces it (its level-up window and reward
                // art are not here).
                try
                {
                    game.Dispatch("LevelUpSignal", "5");
                }
                catch (Exception e) when (Drawing(e))
                {
                }
                offer = provider.GetAvailableOffersByType(OfferType.Generic).OfType<SpecialOffer>().Single(o => o.Id == "offer_starter");
            }
            return offer;
        }

        [Fact]
        public void AtLevelFiveTheStarterOfferStartsAndItsWindowIsAskedFor()
        {
            var provider = game.Get<SpecialOffersProvider>();
            var offer = StarterOffer();

            // The offer's level condition is met: it is active, saved so, and sold as its pack.
            Assert.Equal(SpecialOfferState.Activated, offer.State);
            Assert.Equal("bucks_pack_big_promo", offer.ShopItem.InAppId);
            var saved = ((IPersistent<SpecialOffersSaveModel>)provider).Serialize().Offers.Single(o => o.OfferInfo.Id == "offer_starter");
            Assert.Equal(SpecialOfferState.Activated, saved.State);

            // CheckForAvailableOffersCommand (after the start's tutorials) asks for the offers
            // window with the pending offer.
            UpToTheWindow("SpecialOffers", () => Command<CheckForAvailableOffersCommand>(game.Get<IInjectionBinder>()).Execute());
            game.Get<OffersWindowClosed>().Dispatch();

            // The offer's Buy in that window (its view, whose prefab has no art here) sends its pack
            // to the store, which answers unpaid: nothing is given and the offer stays active.
            var view = new UnityEngine.GameObject("Offer").AddComponent<GalraLio.MyGym.View.UI.Windows.Offers.OfferViewModel>();
            game.Get<IInjectionBinder>().injector.Inject(view, false);
            view.Init(offer, null);
            var wallet = game.Get<IWallet>();
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);
            try
            {
                var failed = Heard(game.Get<InAppTransactionFailed>(), () =>
                {
                    UpToTheWindow("InApp", view.Buy);
                    game.Frames(35);
                });
                Assert.Equal("bucks_pack_big_promo", Assert.Single(failed).InAppId);
                Assert.Equal(bucks, wallet.GetAmountOf(CurrencyType.FitBucks));
                Assert.Equal(SpecialOfferState.Activated, offer.State);
            }
            finally
            {
                game.Get<IShopPurchaseProtocol<InAppItem>>().CancelPurchase();
                UnityEngine.Object.Destroy(view.gameObject);
            }
        }

        // At level 8 the winter offer (Xmas currencies in its content) shows in the
        // offers window, and each offer's Close goes on to the next, then closes the window.
        [Fact]
        public void AtLevelEightTheWinterOfferShowsItsXmasCurrenciesAndItsCloseEndsTheWindow()
        {
            StarterOffer();
            try
            {
                game.Dispatch("LevelUpSignal", "8");
            }
            catch (Exception e) when (Drawing(e))
            {
            }
            var winter = game.Get<SpecialOffersProvider>().GetAvailableOffersByType(OfferType.Season).OfType<SpecialOffer>().Single();
            Assert.Contains(winter.ShopItem.Currencies, c => c.Type == CurrencyType.Xmas18Candies && c.Amount == 50);

            int closed = 0;
            Action onClosed = () => closed++;
            game.Get<OffersWindowClosed>().AddListener(onClosed);
            try
            {
                var offers = new GalraLio.MyGym.View.UI.WindowTypes.SpecialOffers();
                game.Get<WindowWithOptionsRequest>().Dispatch(offers, new GalraLio.MyGym.View.UI.Windows.Offers.SpecialOffersWindowOptions { Offers = new[] { OfferType.Season } });
                game.Frames(15);
                game.Dispatch("OfferViewModel.Close");
                game.Frames(15);
                Assert.Equal(1, closed);
                Assert.Null(UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.Windows.Offers.SpecialOffersWindow>());
            }
            finally
            {
                game.Get<OffersWindowClosed>().RemoveListener(onClosed);
            }
        }

        // The HUD's special offer button (of the generic offers) shows while such an offer
        // is available, and its tap asks for the offers window with that type.
        [Fact]
        public void TheHudsSpecialOfferButtonShowsWithAnOfferAndOpensTheOffersWindow()
        {
            if (!game.Get<SpecialOffersProvider>().GetAvailableOffersByType(OfferType.Generic).Any())
            {
                try
                {
                    game.Dispatch("LevelUpSignal", "5");
                }
                catch (Exception e) when (Drawing(e))
                {
                }
            }
            var hud = UnityEngine.Object.FindObjectOfType<GUIRoot>().hud;
            var button = hud.Get<GalraLio.MyGym.View.UI.HUD.Elements.Buttons.SpecialOfferHudButton>();
            hud.RequestUpdateHUD();
            game.Frames(2);
            Assert.True(button.gameObject.activeSelf);

            UpToTheWindow("SpecialOffers", () => button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke());
            game.Get<OffersWindowClosed>().Dispatch();
        }

        [Fact]
        public void MissingCoinsAreBoughtWithBucksAndThenThePriceIsPaid()
        {
            var wallet = game.Get<IWallet>();
            var storage = game.Get<IStorage>();
            var profile = game.Get<IPlayerProfileManager>();
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var item = game.Get<ShoppingProvider>().DefaultShop.GetItems<SportResourceShopItem>().First(i => i.StorableType.Id == "Sport_01");
            int coins = wallet.GetAmountOf(CurrencyType.Coins);
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);
            int count = storage.GetResourcesCount(item.StorableType);
            // 20 coins for a price of 50; bucks enough for the 30 missing.
            wallet.Spend(new Coins(coins));
            wallet.Add(new Coins(20));
            wallet.Add(new FitBucks(100));
            int bucksPrice = new Coins(30).ToFitBucks().Amount;
            var view = new SportResourcesShopItemViewModel { Data = item };
            try
            {
                // The shop item's buy button: the coins are short, so the game offers the missing
                // 30 coins for bucks (PurchaseCommand) in the bucks window; nothing is spent yet.
                Assert.Equal(30, profile.GetPriceShortage(item.Price).Coins().Amount);
                game.Get<TryToBuySportResourceSignal>().Dispatch(view);
                Assert.Equal(20, wallet.GetAmountOf(CurrencyType.Coins));
                Assert.Equal(bucks + 100, wallet.GetAmountOf(CurrencyType.FitBucks));
                Assert.Equal(count, storage.GetResourcesCount(item.StorableType));

                // The player confirms: the bucks are spent, the 30 coins given, and the resource's
                // price paid with them (the shop then opens on it, a window with no art here).
                try
                {
                    gui.confirmWithBucks.OnConfirm();
                }
                catch (Exception e) when (e.ToString().Contains("WindowManager.ShowWindowById"))
                {
                }
                game.Frames(2);
                Assert.Equal(bucks + 100 - bucksPrice, wallet.GetAmountOf(CurrencyType.FitBucks));
                Assert.Equal(0, wallet.GetAmountOf(CurrencyType.Coins));
            }
            finally
            {
                wallet.Spend(new Coins(wallet.GetAmountOf(CurrencyType.Coins)));
                wallet.Add(new Coins(coins));
                wallet.Spend(new FitBucks(wallet.GetAmountOf(CurrencyType.FitBucks)));
                wallet.Add(new FitBucks(bucks));
            }
        }

        [Fact]
        public void ALevelUpInPlayIsAGoodMomentSavedWithTheOffersNetwork()
        {
            // From the offers' start level, a level-up in play is a moment saved with the
            // offers network, which answers (with nothing unlocked here).
            var profile = game.Get<IPlayerProfileManager>();
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            var offers = game.Get<GalraLio.MyGym.Core.Offers.IOffers>();
            int saved = 0;
            GalraLio.MyGym.Core.Offers.SaveMomentFinishedEvent counter = result => saved++;
            offers.onSaveMomentFinished += counter;
            try
            {
                do
                {
                    int level = profile.level;
                    for (int i = 0; i < 1000 && profile.level == level; i++) profile.AddExperience(10);
                    game.Frames(2);
                    gui.levelUp.Hide();
                    game.Frames(2);
                }
                while (profile.level < GalraLio.MyGym.Data.DataTables.instance.balanceData.Offers.startLevel);
                Assert.True(saved > 0);
            }
            finally
            {
                offers.onSaveMomentFinished -= counter;
            }
        }

        [Fact]
        public void NotEnoughCoinsDialogConfirmOpensTheBank()
        {
            // From a shortfall, the not-enough-money dialog's confirm opens the bank
            // (and reports it to analytics).
            var gui = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            gui.NeedMoneyMsg(new ItemPrice(new Coins(1000000)));
            game.Frames(2);
            gui.confirmWnd.genericView.GetComponent<UnityEngine.UI.Button>("btnConfirm").onClick.Invoke();
            game.Frames(2);
            Assert.IsType<GalraLio.MyGym.View.UI.WindowTypes.Bank>(gui.windows.CurrentWindow?.Type);
            game.Dispatch("WindowHideRequest");
            game.Frames(2);
        }

        [Fact]
        public void AKiipRewardIsCreditedOncePerTransaction()
        {
            var wallet = game.Get<IWallet>();
            var logic = game.Get<KiipOffersLogic>();
            int bucks = wallet.GetAmountOf(CurrencyType.FitBucks);
            // The network unlocks 5 bucks, reports the same transaction again (signed anew), then
            // unlocks 3 more.
            Kiip.TestContentUnlocked(new Kiip.Content("Level Up", 5, "kiip-t1", "sig-1"));
            Kiip.TestContentUnlocked(new Kiip.Content("Level Up", 5, "kiip-t1", "sig-2"));
            Kiip.TestContentUnlocked(new Kiip.Content("Level Up", 3, "kiip-t2", "sig-2"));
            game.Frames(2);

            Assert.Equal(bucks + 8, wallet.GetAmountOf(CurrencyType.FitBucks));
            var history = ((IPersistent<GalraLio.MyGym.Data.Offers.OffersSaveModel>)logic).Serialize().offersHistory;
            Assert.Equal(new[] { "kiip-t1", "kiip-t2" }, history.Select(h => h.content.TransactionId).TakeLast(2));
        }
    }
}
