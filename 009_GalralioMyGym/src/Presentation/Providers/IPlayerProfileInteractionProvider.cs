using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Presentation.Providers
{
    public delegate void LevelUpEvent(int level);

    /// <summary>
    /// What other presenters may ask of the player profile presenter: the player's money, level
    /// and storage, and spending.
    /// </summary>
    public interface IPlayerProfileInteractionProvider
    {
        event LevelUpEvent onLevelUp;
        int coins { get; }
        int fitBucks { get; }
        int level { get; }
        Cost levelUpReward { get; }
        int experience { get; }
        Core.Timer.TimerFloat fatigue { get; }
        IStorage storage { get; }
        bool SpendMoney(Cost cost, MoneyInfo info, bool spendBucksIfNecessary);
        bool CanSpend(Cost cost, bool forceFitBucks);
        Cost GetShortageCost(Cost cost);
        void WarnStorageIsFull(bool showWarningFirst);
    }
}
