/*
 * Maps each PlayMakerWindowType value to a new instance of the matching window kind class, and
 * compares an enum value against a WindowType through that mapping. Every call builds a new
 * object, so comparison rests on WindowType.Equals rather than on reference identity. A value
 * without a case throws ArgumentOutOfRangeException from both ToRealType and Is.
 */
using System;
using GalraLio.MyGym.Logic.Rewards.Lootboxes.Windows;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Turns the numbered kinds that PlayMaker data stores into the window kind classes.
    /// </summary>
    public static class PlayMakerWindowTypeExtension
    {
        public static WindowType ToRealType(this PlayMakerWindowType type)
        {
            switch (type)
            {
                // None maps to a NoWindow object rather than null, so every mapped value yields an
                // instance that can be compared.
                case PlayMakerWindowType.None: return new WindowTypes.NoWindow();
                case PlayMakerWindowType.Shop: return new WindowTypes.ShopWindowType();
                case PlayMakerWindowType.Settings: return new WindowTypes.Settings();
                case PlayMakerWindowType.PopUp: return new WindowTypes.PopUp();
                case PlayMakerWindowType.ConfirmWithBucks: return new WindowTypes.ConfirmWithBucks();
                case PlayMakerWindowType.HUD: return new WindowTypes.HUD();
                case PlayMakerWindowType.OldDailyQuests: return new WindowTypes.OldDailyQuests();
                case PlayMakerWindowType.DailyBonus: return new WindowTypes.DailyBonus();
                case PlayMakerWindowType.VisitorQuests: return new WindowTypes.VisitorQuests();
                case PlayMakerWindowType.LevelUp: return new WindowTypes.LevelUp();
                case PlayMakerWindowType.TutorialMsg: return new WindowTypes.TutorialMsg();
                case PlayMakerWindowType.TutorialMsgModal: return new WindowTypes.TutorialMsgModal();
                case PlayMakerWindowType.Storage: return new WindowTypes.Storage();
                case PlayMakerWindowType.BuyWithResources: return new WindowTypes.BuyWithResources();
                case PlayMakerWindowType.SportShop: return new WindowTypes.SportShop();
                case PlayMakerWindowType.SportsmansList: return new WindowTypes.SportsmansList();
                case PlayMakerWindowType.SportLaneQuest: return new WindowTypes.SportLaneQuest();
                case PlayMakerWindowType.SportsmenAgency: return new WindowTypes.SportsmenAgency();
                case PlayMakerWindowType.SportTimeQuest: return new WindowTypes.SportTimeQuest();
                case PlayMakerWindowType.SportsmanTraining: return new WindowTypes.SportsmanTraining();
                case PlayMakerWindowType.GymUnlock: return new WindowTypes.GymUnlock();
                case PlayMakerWindowType.ShopUltimate: return new WindowTypes.ShopUltimate();
                case PlayMakerWindowType.RateUs: return new WindowTypes.RateUs();
                case PlayMakerWindowType.Tooltip: return new WindowTypes.Tooltip();
                case PlayMakerWindowType.FriendsList: return new WindowTypes.FriendsList();
                case PlayMakerWindowType.Promo: return new WindowTypes.Promo();
                case PlayMakerWindowType.RankAchievements: return new WindowTypes.RankAchievements();
                case PlayMakerWindowType.RankLvlUp: return new WindowTypes.RankLvlUp();
                // Several enum names differ from their class names: StyleWindow becomes Style,
                // SantaWindow becomes Santa and ChristmasGiftWindow becomes ChristmasGift. Adding
                // an enum value therefore means adding a case here by hand.
                case PlayMakerWindowType.StyleWindow: return new WindowTypes.Style();
                case PlayMakerWindowType.UpgradeEquipment: return new WindowTypes.UpgradeEquipment();
                case PlayMakerWindowType.HQ: return new WindowTypes.HQ();
                case PlayMakerWindowType.SportClubLocked: return new WindowTypes.SportClubLocked();
                case PlayMakerWindowType.JuiceBarLocked: return new WindowTypes.JuiceBarLocked();
                case PlayMakerWindowType.MakeJuice: return new WindowTypes.MakeJuice();
                case PlayMakerWindowType.SportAgencyLocked: return new WindowTypes.SportAgencyLocked();
                case PlayMakerWindowType.Trainers: return new WindowTypes.Trainers();
                // TrainersInfoView and WheelOfFortneView map to the classes whose names end in
                // WindowType.
                case PlayMakerWindowType.TrainersInfoView: return new WindowTypes.TrainerInfoWindowType();
                case PlayMakerWindowType.WheelOfFortneView: return new WindowTypes.WheelOfFortuneWindowType();
                case PlayMakerWindowType.XShop: return new WindowTypes.XShop();
                case PlayMakerWindowType.Leaderboard: return new WindowTypes.Leaderboard();
                case PlayMakerWindowType.Bank: return new WindowTypes.Bank();
                case PlayMakerWindowType.BeachLocked: return new WindowTypes.BeachLocked();
                case PlayMakerWindowType.StadiumLocked: return new WindowTypes.StadiumLocked();
                case PlayMakerWindowType.SpecialOffers: return new WindowTypes.SpecialOffers();
                case PlayMakerWindowType.SantaWindow: return new WindowTypes.Santa();
                case PlayMakerWindowType.ChristmasGiftWindow: return new WindowTypes.ChristmasGift();
                case PlayMakerWindowType.ChristmasGiftsWarning: return new WindowTypes.ChristmasGiftsWarning();
                case PlayMakerWindowType.ChristmasGiftsLocked: return new WindowTypes.ChristmasGiftsLocked();
                case PlayMakerWindowType.ChristmasMerryChristmas: return new WindowTypes.ChristmasMerryChristmas();
                case PlayMakerWindowType.LinaHint: return new WindowTypes.LinaHint();
                case PlayMakerWindowType.LinaModalHint: return new WindowTypes.LinaModalHint();
                case PlayMakerWindowType.Welcome: return new WindowTypes.Welcome();
                case PlayMakerWindowType.DailyQuests: return new WindowTypes.DailyQuests();
                case PlayMakerWindowType.InApp: return new WindowTypes.InApp();
                case PlayMakerWindowType.GymCustomize: return new WindowTypes.GymCustomize();
                case PlayMakerWindowType.ModalDialog: return new WindowTypes.ModalDialog();
                case PlayMakerWindowType.BuyWithBucks: return new WindowTypes.BuyWithBucks();
                // LootboxOpeningWindowType is the only kind taken from the lootbox windows
                // namespace rather than WindowTypes, which is why that namespace is imported.
                case PlayMakerWindowType.LootboxOpening: return new LootboxOpeningWindowType();
                // Other maps to its own kind. Values without a case do not fall back to it; they
                // reach the default branch.
                case PlayMakerWindowType.Other: return new WindowTypes.OtherWindowType();
                default:
                    // EventMap and CareeristWindow have no window kind class in this build.
                    throw new ArgumentOutOfRangeException(nameof(type), type, "No window kind for this value");
            }
        }

        public static bool Is(this PlayMakerWindowType type, WindowType windowType)
        {
            // Example: PlayMakerWindowType.Shop.Is(x) builds a new ShopWindowType and returns
            // whether it equals x under WindowType.Equals. If that Equals is plain reference
            // equality, the new instance never matches x and the result is false. An unmapped
            // value throws here before any comparison instead of returning false, and each call
            // allocates one object.
            return type.ToRealType().Equals(windowType);
        }
    }
}
