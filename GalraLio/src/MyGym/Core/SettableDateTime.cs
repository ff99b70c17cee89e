/*
 * Provides a clock that can be set in the editor for testing date-dependent features.
 * SettableDateOptions is an asset that either passes through the real UTC time or builds a fixed
 * UTC moment from its fields. SettableDateTime implements IDateTime over that asset and falls back
 * to the system clock when no asset is assigned. Outside the editor the component destroys itself
 * in Start.
 */
#region

using System;
using strange.extensions.mediation.impl;
using UnityEngine;

#endregion

namespace GalraLio.MyGym.Core
{
    [CreateAssetMenu(menuName = "MyGym/TimeOptions", fileName = "SettableTime")]
    public class SettableDateOptions : ScriptableObject
    {
        public bool UseRealDate;
        public int Day;
        public int Month;
        public int Year;
        public int Hours;
        public int Minutes;

        public DateTime Now
        {
            get
            {
                if (UseRealDate)
                {
                    // Returns UTC, so with an asset assigned SettableDateTime.Now is UTC even when
                    // the real date is used.
                    return DateTime.UtcNow;
                }
                try
                {
                    // Seconds are always zero. Fields that form no valid date, such as Month 0 or
                    // Day 31 in a 30-day month, throw here and fall back to the current UTC time
                    // after logging.
                    return new DateTime(Year, Month, Day, Hours, Minutes, 0, DateTimeKind.Utc);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    return DateTime.UtcNow;
                }
            }
        }
    }

    public class SettableDateTime : strange.extensions.mediation.impl.View, IDateTime
    {
        public SettableDateOptions DateOptions;

        public DateTime Now
        {
            get
            {
                if (DateOptions == null)
                {
                    return System.DateTime.Now;
                }
                return DateOptions.Now;
            }
        }

        public DateTime UtcNow
        {
            get
            {
                if (DateOptions == null)
                {
                    return System.DateTime.UtcNow;
                }
                // DateOptions.Now is always of UTC kind, so ToUniversalTime returns it unchanged.
                return DateOptions.Now.ToUniversalTime();
            }
        }

        protected override void Start()
        {
            base.Start();
            if (!Application.isEditor)
            {
                // Removes only this component, not its GameObject.
                Destroy(this);
            }
        }
    }
}
