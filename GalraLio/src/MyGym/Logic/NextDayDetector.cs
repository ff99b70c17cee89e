/*
 * Turns calendar-date changes into NewDayEvent broadcasts that carry the number of days passed.
 * Update compares today's date with the stored one, OnPostLoad counts the days since a save, and
 * TimeToNextDay returns the time left until local midnight.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using UnityEngine;

namespace GalraLio.MyGym.Logic
{
    public class NextDayDetector
    {
        private DateTime _yesterday = DateTime.Today;

        public NextDayDetector()
        {
        }

        public void Update()
        {
            DateTime today = DateTime.Today;
            if (_yesterday != today)
            {
                // Both values are dates at midnight, so a stored Monday and a today of Wednesday
                // give 2. A clock set back gives a negative count, which is logged and leaves the
                // stored date unchanged.
                int days = (int)(today - _yesterday).TotalDays;
                if (days > 0)
                {
                    _yesterday = today;
                    NewDayEvent.Send(days);
                }
                else
                {
                    Debug.LogWarningFormat("NextDayDetector: zero or negative days passed: {0}. This is wrong, ignored!", days);
                }
            }
        }

        /// <summary>
        /// Check if any days has passed.
        /// </summary>
        /// <param name="timePassedSinceSave">Time, that has passed since the game save inside the save</param>
        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
            DateTime lastSaveDate = DateTime.Now - timePassedSinceSave;
            // Dates are compared, not elapsed hours: a save made at 23:00 and loaded two hours
            // later yields 1.
            int passedDays = (int)(DateTime.Today.Date - lastSaveDate.Date).TotalDays;
            if (passedDays > 0)
            {
                NewDayEvent.Send(passedDays);
            }
        }

        public TimeSpan TimeToNextDay()
        {
            return new TimeSpan(1, 0, 0, 0) - DateTime.Now.TimeOfDay;
        }
    }
}
