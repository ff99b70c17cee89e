/*
 * Backs the gift-unpacking window. It tracks the total number of gifts and how many remain, and
 * shows them as a "left/total" counter string. Each opened box grants a reward through the
 * Christmas logic. When the window opens with gifts, it sends an analytics event with the player's
 * level and the gift count. Services arrive by injection. Changing either count also raises a
 * notification for GiftsCounter, so the bound label refreshes.
 */
#region

using JetBrains.Annotations;
using GalraLio.MyGym.Addons.Xmas.Logic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    [Binding]
    public class ChristmasGiftWindowViewModel : WindowViewModel
    {
        private IRewarder rewarder;
        private IXmasLogic xmasLogic;
        private int giftCount;
        private int giftsLeft;
        private IAnalytics analytics;
        private IPlayerProfileManager playerProfile;

        [Inject]
        public IRewarder Rewarder
        {
            get { return rewarder; }
            set
            {
                if (Equals(rewarder, value))
                {
                    return;
                }

                rewarder = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        public IXmasLogic XmasLogic
        {
            get { return xmasLogic; }
            set
            {
                if (Equals(xmasLogic, value))
                {
                    return;
                }

                xmasLogic = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public int GiftCount
        {
            get { return giftCount; }
            set
            {
                if (giftCount == value)
                {
                    return;
                }

                giftCount = value;
                // GiftsCounter is built from this value, so its binding must be told to re-read.
                OnPropertyChanged("GiftsCounter");
                OnPropertyChanged();
            }
        }

        [Binding]
        public int GiftsLeft
        {
            get { return giftsLeft; }
            set
            {
                if (giftsLeft == value)
                {
                    return;
                }

                giftsLeft = value;
                OnPropertyChanged("GiftsCounter");
                OnPropertyChanged();
            }
        }

        [Binding]
        public string GiftsCounter
        {
            // Built from both counts on each read; for example, GiftsLeft 7 and GiftCount 10 give
            // "7/10".
            get { return string.Format("{0}/{1}", GiftsLeft, GiftCount); }
        }

        [Inject]
        public IAnalytics Analytics
        {
            get { return analytics; }
            set
            {
                if (Equals(analytics, value))
                {
                    return;
                }

                analytics = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        public IPlayerProfileManager PlayerProfile
        {
            get { return playerProfile; }
            set
            {
                if (Equals(playerProfile, value))
                {
                    return;
                }

                playerProfile = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Marked as used implicitly, so it is reached without a direct code reference.
        /// </summary>
        [UsedImplicitly]
        public void OpenBox()
        {
            // The reward is granted before the count is checked. The decrement stops at zero, so
            // the counter never goes negative, but a call at zero still grants a reward. For
            // example, with GiftsLeft at 1, two calls give two rewards and leave 0.
            XmasLogic.GiveGiftReward();
            if (GiftsLeft > 0)
            {
                GiftsLeft--;
            }
        }
        /// <summary>
        /// Called by the window after the counts are set. It sends no event when GiftCount is zero
        /// or negative, and it reads Analytics and PlayerProfile, which must already be injected.
        /// </summary>
        public void OnWindowOpening()
        {
            if (GiftCount > 0)
            {
                Analytics.GameEvent("ChristmasOpenGifts",
                    new GameEventParam("Level", PlayerProfile.level),
                    new GameEventParam("GiftsAmount", GiftCount));
            }
        }
        
    }
}
