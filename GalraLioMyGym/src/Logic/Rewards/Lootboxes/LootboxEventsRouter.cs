/*
 * Reports each lootbox opening to analytics by listening to the LootboxOpened signal. The report
 * contains the box's source, type, coin and FitBucks amounts, the player level and the total
 * resource amount. Subscribe and Unsubscribe add and remove the single listener.
 */
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Types;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class LootboxEventsRouter : AnalyticEventsRouter
    {
        [global::Inject]
        public LootboxOpened LootboxOpened { get; set; }

        [global::Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        protected override void Subscribe()
        {
            LootboxOpened.AddListener(OnLootboxOpened);
        }

        private void OnLootboxOpened(Lootbox lootbox)
        {
            // Coins and FitBucks come from GetAmountOf, which counts only the first reward of each
            // currency. Resources adds the amounts of all resource rewards, giving 0 when there
            // are none.
            Analytics.GameEvent("LootboxOpened",
                new GameEventParam("Source", lootbox.Source),
                new GameEventParam("Type", lootbox.Type),
                new GameEventParam("Coins", lootbox.GetAmountOf<Coins>()),
                new GameEventParam("FitBucks", lootbox.GetAmountOf<FitBucks>()),
                new GameEventParam("PlayerLevel", PlayerProfile.level),
                new GameEventParam("Resources", lootbox.Rewards.FindAll(t => t is ResourcesReward).Sum(t => t.Amount)));
        }

        protected override void Unsubscribe()
        {
            // The null-conditional lets unsubscribing go through even when the signal was never
            // injected.
            LootboxOpened?.RemoveListener(OnLootboxOpened);
        }
    }

    /// <summary>
    /// Signal that carries the claimed lootbox; Lootbox.Claim dispatches it.
    /// </summary>
    public class LootboxOpened : strange.extensions.signal.impl.Signal<Lootbox>
    {
    }
}
