/*
 * Subscribe attaches four handlers to injected signals, and each handler hands its arguments on to
 * Analytics. Level-ups set the current level, lootbox openings become one add-money call per
 * nonzero currency, and gains and spends pass through. Unsubscribe removes the same four handlers.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Core.Analytics.EventRouters
{
    /// <summary>
    /// Turns currency, lootbox and level signals into analytics calls.
    /// </summary>
    public class SpendingEventsRouter : AnalyticEventsRouter
    {
        [Inject]
        public UserSpentSomething UserSpentSomething { get; set; }
        [Inject]
        public UserGainedSomething UserGainedSomething { get; set; }
        [Inject]
        public LootboxOpened LootboxOpened { get; set; }
        
        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        /// <summary>
        /// Injected but not subscribed to.
        /// </summary>
        [Inject]
        public GameStarted GameStarted { get; set; }

        /// <summary>
        /// The signals are used without null checks, so injection must be done before this runs.
        /// </summary>
        protected override void Subscribe()
        {
            UserSpentSomething.AddListener(OnUserSpendingOccurred);
            UserGainedSomething.AddListener(OnUserGainedSomething);
            LevelUpSignal.AddListener(OnLevelUp);
            LootboxOpened.AddListener(OnLootboxOpened);
        }

        private void OnLevelUp(int level)
        {
            Analytics.SetCurrentLevel(level);
        }

        private void OnLootboxOpened(Lootbox lootbox)
        {
            // Coins are reported before FitBucks, each as its own AddMoneyEvent call.
            SendAnalytics<Coins>();
            SendAnalytics<FitBucks>();
            
            // The amount of each currency is sent separately. Currencies with a zero amount are
            // skipped.
            void SendAnalytics<T>() where T : Currency<T>, new()
            {
                int amount = lootbox.GetAmountOf<T>();
                // For example, a lootbox with 50 coins and 0 fitbucks yields one call, for coins
                // only.
                if (amount != 0)
                {
                    // The currency name comes from the Type of a new T instance, so T needs a
                    // parameterless constructor.
                    Analytics.AddMoneyEvent(new T().Type.ToString(), amount,
                        new SpendingInfo("Lootbox", lootbox.Source), false);
                }
            }
        }

        private void OnUserGainedSomething(string cur, int value, SpendingInfo info, bool inApp)
        {
            // The signal's inApp flag is ignored, and the event is always reported as not in-app.
            Analytics.AddMoneyEvent(cur, value, info, false);
        }

        private void OnUserSpendingOccurred(string cur, int value, SpendingInfo info)
        {
            // The SpendingInfo is passed through unchanged, null included.
            Analytics.SpendMoneyEvent(cur, value, info);
        }

        protected override void Unsubscribe()
        {
            // The null-conditional calls let Unsubscribe run even when a signal was never
            // injected.
            UserSpentSomething?.RemoveListener(OnUserSpendingOccurred);
            UserGainedSomething?.RemoveListener(OnUserGainedSomething);
            LevelUpSignal?.RemoveListener(OnLevelUp);
            LootboxOpened?.RemoveListener(OnLootboxOpened);
        }
    }
}
