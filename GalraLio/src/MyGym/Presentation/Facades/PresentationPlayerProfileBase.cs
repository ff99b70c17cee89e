/*
 * Connects the player-profile logic object to the presentation layer. The explicit
 * IPlayerProfileInteractionProvider members pass balances, level, reward, experience, fatigue and
 * spending checks straight to logic. storage and WarnStorageIsFull are hooks that do nothing here
 * and are overridden by subclasses. The logic level-up event is subscribed in Start and removed in
 * OnDestroy, and each level-up is raised again as onLevelUp before the level-up sound plays.
 */
using BridgeBinder;

using JetBrains.Annotations;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;


namespace GalraLio.MyGym.Presentation.Facades
{
    using Interfaces.PlayerProfile;
    public abstract class PresentationPlayerProfileBase : BasePresenter<IPresentationPlayerProfile, ILogicPlayerProfile>, IPresentationPlayerProfile, IPlayerProfileInteractionProvider
    {
        #region IPresentationPlayerProfile
        public event Providers.LevelUpEvent onLevelUp;
        #endregion IPresentationPlayerProfile

        #region IPlayerProfileInteractionProvider
        int IPlayerProfileInteractionProvider.coins { get { return logic.coins; } }
        int IPlayerProfileInteractionProvider.fitBucks { get { return logic.fitBucks; } }
        int IPlayerProfileInteractionProvider.level { get { return logic.level; } }
        Cost IPlayerProfileInteractionProvider.levelUpReward { get { return logic.levelUpReward; } }
        int IPlayerProfileInteractionProvider.experience { get { return logic.experience; } }
        Core.Timer.TimerFloat IPlayerProfileInteractionProvider.fatigue { get { return logic.fatigue; } }
        /// <summary>
        /// Returns null in this base; a subclass overrides it to expose the logic storage.
        /// </summary>
        public virtual IStorage storage { get { return null; } }
        #endregion IPlayerProfileInteractionProvider

        #region  Events 

        /// <summary>
        /// These two bridge events are bound but have empty bodies, so nothing happens here on
        /// restart or profile update.
        /// </summary>
        [BindBridgeEvent("onGameWillRestartEvent")]
        void OnWillRestartGame(GameMode mode, DemoLevelSource demoLevelSource) {}

        [BindBridgeEvent("onPlayerProfileUpdatedEvent")]
        void OnPlayerProfileUpdatedEvent()
        {
        }

        [UsedImplicitly, BindBridgeEvent("onStorageIsFullEvent")]
        private void OnStorageIsFullEvent(bool showWarningFirst)
        {
            // Sends the bridge event to the virtual hook so a subclass decides how the warning
            // appears.
            WarnStorageIsFull(showWarningFirst);
        }
        #endregion Events 

        protected override void Start()
        {
            base.Start();
            // logic must already be assigned here, because a null logic makes this line throw.
            logic.onLevelUpEvent += OnLevelUp;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Guarded because logic can be null at destruction.
            if (logic != null)
            {
                logic.onLevelUpEvent -= OnLevelUp;
            }
        }

        bool IPlayerProfileInteractionProvider.SpendMoney(Cost cost, MoneyInfo info, bool spendBucksIfNecessary)
        {
            return logic.SpendMoney(cost, info, spendBucksIfNecessary);
        }

        bool IPlayerProfileInteractionProvider.CanSpend(Cost cost, bool forceFitBucks)
        {
            return logic.CanSpend(cost, forceFitBucks);
        }

        Cost IPlayerProfileInteractionProvider.GetShortageCost(Cost cost)
        {
            return logic.GetShortageCost(cost);
        }

        public virtual void WarnStorageIsFull(bool showWarningFirst) { }

        private void OnLevelUp(int level)
        {
            // Listeners get the level before the sound plays, and the null check skips the raise
            // when nobody has subscribed.
            if (onLevelUp != null)
                onLevelUp(level);

            Sound.instance.LevelUp();
        }
    }
}
