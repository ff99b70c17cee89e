/*
 * Bindable model for the locked state of the Christmas gift window. It exposes two visibility
 * flags and two texts: a level restriction built from UnlockLevel and a countdown built from
 * StartTime. Setting UnlockLevel or StartTime also raises change notices for the text derived from
 * it, so bound labels re-read LockText or TimeLeft.
 */
namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    using System;
    using MyGym.Data;
    using MyGym.View;
    using MyGym.View.UI.Windows.General;
    using UnityEngine;
    using UnityWeld.Binding;

    /// <inheritdoc />
    /// <summary>
    /// Window for christmas gift.
    /// </summary>
    [Binding]
    public class ChristmasGiftLockedViewModel : WindowViewModel
    {
        private IDateTime dateTime;
        /// <summary>
        /// Set from outside this class; nothing here keeps ShowTimer and ShowLockedByLevel
        /// exclusive of each other.
        /// </summary>
        private bool showTimer;
        private bool showLockedByLevel;
        private int unlockLevel;
        private System.DateTime startTime;

        [Inject]
        public IDateTime DateTime
        {
            get { return dateTime; }
            set
            {
                if (Equals(dateTime, value)) return;
                dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }

        /// <summary>
        /// Property, which shows/hides timer text
        /// </summary>
        [Binding]
        public bool ShowTimer
        {
            get { return showTimer; }
            set
            {
                if (showTimer == value)
                    return;

                showTimer = value;
                OnPropertyChanged("ShowTimer");
            }
        }

        /// <summary>
        /// Property, which shows/hides level restriction text
        /// </summary>
        [Binding]
        public bool ShowLockedByLevel
        {
            get { return showLockedByLevel; }
            set
            {
                if (showLockedByLevel == value)
                    return;

                showLockedByLevel = value;
                OnPropertyChanged("ShowLockedByLevel");
            }
        }

        /// <summary>
        /// Level restriction
        /// </summary>
        [Binding]
        public string LockText
        {
            // UnlockLevel is passed as the format argument of the localized "XmasUnlockLvl" text.
            get { return Loc.Get("XmasUnlockLvl", UnlockLevel); }
        }

        /// <summary>
        /// Timer Text
        /// </summary>
        [Binding]
        public string TimeLeft
        {
            // Computed on every read from the local clock, so the text only changes when a binding
            // reads it again. For a StartTime two and a half hours ahead, the hours form is used
            // with "2" and "30". A StartTime already past gives a negative span, which falls to
            // the seconds form.
            get { return PrintHelper.GetTimeString(StartTime - System.DateTime.Now); }
        }

        /// <summary>
        /// Help to show level restriction
        /// </summary>
        public int UnlockLevel
        {
            get { return unlockLevel; }
            set
            {
                if (unlockLevel == value)
                    return;

                unlockLevel = value;
                // LockText has no backing field, so its notice has to be raised here when the
                // level it formats changes.
                OnPropertyChanged("LockText");
                OnPropertyChanged("UnlockLevel");
            }
        }

        /// <summary>
        /// Helper to show timer
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                if (startTime == value)
                    return;

                startTime = value;
                // Likewise for TimeLeft, which is derived from StartTime.
                OnPropertyChanged("TimeLeft");
                OnPropertyChanged("StartTime");
            }
        }
    }    
}
