/*
 * Declares empty WindowType subclasses that act as type tags: none has members, so windows are
 * told apart by runtime type, as UnlockWindow does by returning new Unlock() and
 * WindowTypeExtension.IsNot does with an is check. Because is also matches subclasses, a type
 * derived from one of these would pass checks for its base; WheelOfFortuneLocked,
 * IdleTrainerWindowType, TrainerInfoWindowType and ChristmasTutorial are sealed, which rules that
 * out for them.
 */
namespace GalraLio.MyGym.View.UI.WindowTypes
{
    /// <summary>
    /// Each class here derives directly from WindowType, so an is check against one never matches
    /// another.
    /// </summary>
    public class ShopWindowType : WindowType
    {
    }

    public class Settings : WindowType
    {
    }

    public class PopUp : WindowType
    {
    }

    public class ConfirmWithBucks : WindowType
    {
    }

    public class HUD : WindowType
    {
    }

    /// <summary>
    /// OldDailyQuests and DailyQuests are unrelated types, so a check for one does not match the
    /// other.
    /// </summary>
    public class OldDailyQuests : WindowType
    {
    }
    
    public class DailyBonus : WindowType
    {
    }

    public class VisitorQuests : WindowType
    {
    }

    public class LevelUp : WindowType
    {
    }

    public class TutorialMsg : WindowType
    {
    }
    
    /// <summary>
    /// TutorialMsgModal does not derive from TutorialMsg, so an is check for TutorialMsg does not
    /// match it.
    /// </summary>
    public class TutorialMsgModal : WindowType
    {
    }

    public class Storage : WindowType
    {
    }

    public class BuyWithResources : WindowType
    {
    }

    public class SportShop : WindowType
    {
    }
    
    public class SportsmansList : WindowType
    {
    }
    
    public class SportLaneQuest : WindowType
    {
    }
    
    public class SportsmenAgency : WindowType
    {
    }
    
    public class SportTimeQuest : WindowType
    {
    }

    public class SportsmanTraining : WindowType
    {
    }
    
    /// <summary>
    /// GymUnlock and Unlock are distinct types; a check for one does not match the other.
    /// </summary>
    public class GymUnlock : WindowType
    {
    }
    
    public class ShopUltimate : WindowType
    {
    }

    public class RateUs : WindowType
    {
    }

    public class Tooltip : WindowType
    {
    }

    public class FriendsList : WindowType
    {
    }

    public class Promo : WindowType
    {
    }

    public class RankAchievements : WindowType
    {
    }
    
    public class RankLvlUp : WindowType
    {
    }

    public class Style : WindowType
    {
    }

    public class UpgradeEquipment : WindowType
    {
    }

    public class HQ : WindowType
    {
    }

    public class SportClubLocked : WindowType
    {
    }

    public class JuiceBarLocked : WindowType
    {
    }

    public sealed class WheelOfFortuneLocked : WindowType
    {
    }

    /// <summary>
    /// Returned as the Type of UnlockWindow.
    /// </summary>
    public class Unlock : WindowType
    {
    }

    public class MakeJuice : WindowType
    {
    }

    public class SportAgencyLocked : WindowType
    {
    }

    public class Trainers : WindowType
    {
    }

    public class XShop : WindowType
    {
    }

    public class JuiceBarShopWindowType : WindowType
    {
    }

    public class Leaderboard : WindowType
    {
    }

    public class Bank : WindowType
    {
    }

    public class BeachLocked : WindowType
    {
        
    }

    public class StadiumLocked : WindowType
    {

    }
    
    public class SpecialOffers : WindowType
    {
    }

    public class NewsWindowType : WindowType
    {
    }
    public class WheelOfFortuneWindowType : WindowType
    {
    }
    public sealed class IdleTrainerWindowType : WindowType
    {
    }
    public sealed class TrainerInfoWindowType : WindowType
    {
    }

    #region Christmas windows
    /// <summary>
    /// The surrounding region only groups these types for reading and has no effect on the compiled
    /// types.
    /// </summary>
    public class Santa : WindowType
    {
    }

    public class ChristmasGift : WindowType
    {
    }

    public class ChristmasGiftsWarning : WindowType
    {
    }

    public class ChristmasGiftsLocked : WindowType
    {
    }

    public class ChristmasMerryChristmas : WindowType
    {
    }
    
    public sealed class ChristmasTutorial : WindowType
    {
    }
    #endregion

    public class LinaHint : WindowType
    {
    }

    /// <summary>
    /// LinaModalHint is a sibling of LinaHint, not a subtype, so the two are checked separately.
    /// </summary>
    public class LinaModalHint : WindowType
    {
    }

    public class Welcome : WindowType
    {

    }

    public class DailyQuests : WindowType
    {

    }

    public class InApp : WindowType
    {

    }

    public class GymCustomize : WindowType
    {
    }

    public class ModalDialog : WindowType
    {
    }

    public class BuyWithBucks : WindowType
    {
    }

    public class TermsOfUse : WindowType
    {
    }

    public class LegalConsent : WindowType
    {
    }

    public class OtherWindowType : WindowType
    {
    }
}
