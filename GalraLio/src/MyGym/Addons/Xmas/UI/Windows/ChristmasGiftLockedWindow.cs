/*
 * Shows the window that tells the player a Christmas gift cannot be opened yet, either until a
 * start time or until a player level. The window reads nullable lock options and sets two
 * view-model flags that pick which panel is visible. The view model exposes a localized lock text
 * and a remaining-time string through UnityWeld bindings. Setting UnlockLevel or StartTime also
 * raises change notifications for those derived read-only strings, so the bound labels refresh.
 */
#region

using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    public class ChristmasGiftLockedWindow : Window<ChristmasGiftLockedViewModel, ChristmasGiftLockedWindowOptions>
    {
        public override WindowTypes Type
        {
            get { return WindowTypes.ChristmasGiftsLocked; }
        }

        protected override ChristmasGiftLockedWindowOptions DefaultOptions
        {
            get { return new ChristmasGiftLockedWindowOptions(); }
        }

        /// <summary>
        /// The two branches are not exclusive: when both locks are set, the level branch runs
        /// second and wins, leaving ShowLockedByLevel true and ShowTimer false. When neither is
        /// set, no branch runs and the flags keep whatever values they already had.
        /// </summary>
        protected override void ParseOptions(ChristmasGiftLockedWindowOptions options)
        {
            if (options.TimeLock != null)
            {
                ViewModel.ShowTimer = true;
                ViewModel.ShowLockedByLevel = false;
                ViewModel.StartTime = options.TimeLock.Value;
            }

            if (options.LevelLock != null)
            {
                ViewModel.UnlockLevel = options.LevelLock.Value;
                ViewModel.ShowLockedByLevel = true;
                ViewModel.ShowTimer = false;
            }
        }
    }

    [Binding]
    public class ChristmasGiftLockedViewModel : WindowViewModel
    {
        private IDateTime dateTime;
        private int unlockLevel = 0;
        private DateTime startTime;
        private bool showTimer;
        private bool showLockedByLevel;

        [Inject]
        public IDateTime DateTime
        {
            get { return dateTime; }
            set
            {
                if (Equals(dateTime, value))
                {
                    return;
                }

                dateTime = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool ShowTimer
        {
            get { return showTimer; }
            set
            {
                if (showTimer == value)
                {
                    return;
                }

                showTimer = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool ShowLockedByLevel
        {
            get { return showLockedByLevel; }
            set
            {
                if (showLockedByLevel == value)
                {
                    return;
                }

                showLockedByLevel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no backing field and is rebuilt on every read from UnlockLevel, which is why the
        /// UnlockLevel setter raises "LockText".
        /// </summary>
        [Binding]
        public string LockText
        {
            get { return Loc.Get("XmasUnlockLvl", UnlockLevel); }
        }

        /// <summary>
        /// Computed on each read as StartTime minus the local system clock, not the injected
        /// DateTime. It only refreshes in the view when a notification is raised, which the shown
        /// code does only when StartTime changes.
        /// </summary>
        [Binding]
        public string TimeLeft
        {
            get { return PrintHelper.GetTimeString(StartTime - System.DateTime.Now); }
        }

        public int UnlockLevel
        {
            get { return unlockLevel; }
            set
            {
                if (unlockLevel == value)
                {
                    return;
                }

                unlockLevel = value;
                // The derived LockText is raised before UnlockLevel itself, so bound labels
                // rebuild the localized string with the new level.
                OnPropertyChanged("LockText");
                OnPropertyChanged();
            }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                // DateTime equality compares ticks only, so two values that differ only in Kind
                // count as equal and raise no notification.
                if (EqualityComparer<DateTime>.Default.Equals(startTime, value))
                {
                    return;
                }

                startTime = value;
                // TimeLeft depends on StartTime, so its binding is told to re-read as well.
                OnPropertyChanged("TimeLeft");
                OnPropertyChanged();
            }
        }
    }
}
