/*
 * Drives the gift-opening window by tracking how many boxes remain out of the starting count. It
 * grants a reward each time the state machine reports a box click and logs an analytics event when
 * the window opens. While the window exists, the HUD is switched to no mode, its window-opener
 * buttons are disabled and Camera.main is taken out of EasyTouch; OnDestroy reverses these steps.
 * The injected Christmas logic, analytics and profile manager are used directly by OpenBox and
 * OnWindowOpening, so they must be set first.
 */
namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    using Logic;
    using MyGym.Logic.Rewards;
    using MyGym.Core.Analytics;
    using MyGym.Logic.PlayerProfile;
    using MyGym.View.UI.Windows.General;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityWeld;
    using UnityWeld.Binding;

    /// <inheritdoc />
    /// <summary>
    /// Window for christmas gift.
    /// </summary>
    [Binding]
    public class ChristmasGiftWindowViewModel : WindowViewModel
    {
        private IRewarder rewarder;
        private IXmasLogic xmasLogic;
        private int giftsInitial;
        private int giftsLeft;
        private IAnalytics analytics;
        private IPlayerProfileManager playerProfile;

        [Inject]
        public IRewarder Rewarder
        {
            get { return rewarder; }
            set
            {
                if (Equals(rewarder, value)) return;
                rewarder = value;
                OnPropertyChanged("Rewarder");
            }
        }

        [Inject]
        public IXmasLogic XmasLogic
        {
            get { return xmasLogic; }
            set
            {
                if (Equals(xmasLogic, value)) return;
                xmasLogic = value;
                OnPropertyChanged("XmasLogic");
            }
        }

        /// <summary>
        /// Gift count to initialze state properly
        /// </summary>
        [Binding]
        public int GiftCount
        {
            get { return giftsInitial; }
            set
            {
                if (giftsInitial == value)
                    return;

                giftsInitial = value;
                // GiftsCounter has no field of its own, so both counter setters raise its notice
                // too.
                OnPropertyChanged("GiftsCounter");
                OnPropertyChanged("GiftCount");
            }
        }

        /// <summary>
        /// Gifts left to open
        /// </summary>
        [Binding]
        public int GiftsLeft
        {
            get { return giftsLeft; }
            set
            {
                if (giftsLeft == value)
                    return;

                giftsLeft = value;

                OnPropertyChanged("GiftsCounter");
                OnPropertyChanged("GiftsLeft");
            }
        }

        /// <summary>
        /// Formatted gift count for UI
        /// </summary>
        [Binding]
        public string GiftsCounter
        {
            // With 7 boxes left out of 10 this yields "7/10".
            get { return string.Format("{0}/{1}", GiftsLeft, GiftCount); }
        }

        [Inject]
        public IAnalytics Analytics
        {
            get { return analytics; }
            set
            {
                if (Equals(analytics, value)) return;
                analytics = value;
                OnPropertyChanged("Analytics");
            }
        }

        [Inject]
        public IPlayerProfileManager PlayerProfile
        {
            get { return playerProfile; }
            set
            {
                if (Equals(playerProfile, value)) return;
                playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }

        protected override void Start()
        {
            base.Start();

            // Start takes the main camera out of EasyTouch; OnDestroy puts it back.
            HedgehogTeam.EasyTouch.EasyTouch.RemoveCamera(Camera.main);
            SwitchHud(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            //-- Fix camera for EasyTouch to work correctly
            var cam = HedgehogTeam.EasyTouch.EasyTouch.GetCamera(0);
            // Removes the camera at index 0 and re-adds it after Camera.main, so both are
            // registered again with Camera.main added first.
            HedgehogTeam.EasyTouch.EasyTouch.RemoveCamera(cam);
            HedgehogTeam.EasyTouch.EasyTouch.AddCamera(Camera.main, true);
            HedgehogTeam.EasyTouch.EasyTouch.AddCamera(cam, true);
            HedgehogTeam.EasyTouch.EasyTouch.SetEnabled(true);

            // Restoring the HUD last brings back its previous mode and re-enables the opener
            // buttons once the touch setup is back in place.
            SwitchHud(true);
        }

        private void SwitchHud(bool enable)
        {
            // Expects a HUD object in the loaded scene.
            var hud = GameObject.FindObjectOfType<MyGym.View.UI.HUD.HUD>();

            // Disabling forces the HUD mode to None; enabling asks the strategy to return to the
            // mode held before.
            if (enable)
                hud.ModeSelectStrategy.SetPreviousMode();
            else
                hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(MyGym.View.UI.HUD.HUDMode.None);

            // Every active HudWindowOpener component found is enabled or disabled together with
            // the HUD.
            var openers = GameObject.FindObjectsOfType<MyGym.View.UI.HUD.Elements.Buttons.HudWindowOpener>();
            foreach (var opener in openers)
            {
                opener.enabled = enable;
            }
        }

        /// <summary>
        /// Called by Box click FSM'.
        /// </summary>
        [UsedImplicitly]
        public void OpenBox()
        {
            // The reward is granted on each call. GiftsLeft only goes down while it is above zero,
            // so the counter stops at 0 however many clicks arrive.
            XmasLogic.GiveGiftReward();

            if (GiftsLeft > 0)
            {
                GiftsLeft--;
            }            
        }
        
        public void OnWindowOpening()
        {
            // A window opened with zero gifts sends no event; otherwise the event carries the
            // player's level and the gift count.
            if (GiftCount > 0)
            {
                Analytics.GameEvent("ChristmasOpenGifts", new GameEventParam[]
                {
                    new GameEventParam("Level", PlayerProfile.level),
                    new GameEventParam("GiftsAmount", GiftCount)
                });
            }
        }
    }    
}
