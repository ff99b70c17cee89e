/*
 * Turns durations and currency amounts into display text through localized templates.
 */
namespace GalraLio.MyGym.View
{
    using System;
    using Loc = GalraLio.MyGym.Data.Loc;
    using Data;
    using Logic.PlayerProfile;
    using UnityEngine;

    public static class PrintHelper
    {
        public static string GetTimeString(float seconds)
        {
            return GetTimeString(TimeSpan.FromSeconds(seconds));
        }

        public static string GetTimeString(this TimeSpan ts)
        {            
            // Picks the largest unit that is at least one and shows the next smaller unit beside
            // it. For example, 1 day 3 hours gives "timerDays" with "1" and "03", and 90 seconds
            // gives "timerMinutes" with "1" and "30". Spans under a minute, including negative
            // ones, take the seconds form.
            if (ts.TotalDays >= 1)
                return Loc.Get("timerDays", ((int) ts.TotalDays).ToString("0"), ts.Hours.ToString("00"));

            else if (ts.TotalHours >= 1)
                return Loc.Get("timerHours", ((int) ts.TotalHours).ToString("0"), ts.Minutes.ToString("00"));

            else if (ts.TotalMinutes >= 1)
                return Loc.Get("timerMinutes", ((int) ts.TotalMinutes).ToString("0"), ts.Seconds.ToString("00"));

            else
                return Loc.Get("timerSeconds", ts.Seconds.ToString("0"));
        }                

        /// <summary>
        /// Формирует строку  короткого формата.
        /// </summary>
        /// <param name="duration">Длительность</param>
        public static string ToShortTimeString(this TimeSpan duration)
        {
            // Uses the same choice of units, but each unit is its own localized piece and the
            // pieces are joined; under one second the result is empty.
            if (duration.TotalDays >= 1)
            {
                return string.Format("{0}{1}",
                    Loc.Get("timeShortDays", duration.Days),
                    Loc.Get("timeShortHours", duration.Hours)
                    );
            }
            else if (duration.TotalHours >= 1)
            {
                return string.Format("{0}{1}",
                    Loc.Get("timeShortHours", duration.Hours),
                    Loc.Get("timeShortMinutes", duration.Minutes)
                    );
            }
            else if (duration.TotalMinutes >= 1)
            {
                return string.Format("{0}{1}",
                    Loc.Get("timeShortMinutes", duration.Minutes),
                    Loc.Get("timeShortSeconds", duration.Seconds)
                    );
            }
            else if (duration.TotalSeconds >= 1)
            {
                return Loc.Get("timeShortSeconds", duration.Seconds);
            }
            else
                return string.Empty;
        }

        public static string FormatCurrencyAmount(int value)
        {
            // The spaces in the format are literal, so 1234567 becomes "1 234 567". Unused leading
            // places leave spaces that Trim removes. Zero is handled separately because the format
            // prints no digit for it.
            return (value == 0) ? "0" : value.ToString("## ### ###").Trim();
        }
    }
}
