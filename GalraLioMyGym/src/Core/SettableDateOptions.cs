/*
 * Inspector asset that returns either the real UTC time or a fixed UTC moment built from its Day,
 * Month, Year, Hours and Minutes fields, with seconds always zero.
 */
using System;
using UnityEngine;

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
                    return DateTime.UtcNow;
                }

                
                // Out-of-range fields, such as Month 0 or Day 30 with Month 2, make the
                // constructor throw. The exception is logged and the real UTC time is returned
                // instead.
                try
                {
                    return new DateTime(Year, Month, Day, Hours, Minutes, 0, DateTimeKind.Utc);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return DateTime.UtcNow;
                }
            }
        }
    }
}
