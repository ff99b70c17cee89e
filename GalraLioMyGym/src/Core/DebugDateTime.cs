/*
 * IDateTime with a frozen clock: Now and UtcNow hold whatever Init last stored, and both stay at
 * the default DateTime value until Init runs.
 */
using System;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
    public class DebugDateTime : IDateTime
    {
        public DateTime Now { get; private set; }
        public DateTime UtcNow { get; private set; }
        public DateTime MinValue
        {
            get => DateTime.MinValue;
        }
        public DateTime MaxValue
        {
            get => DateTime.MaxValue;
        }

        public void Init(DateTime time, TimeZoneInfo timeZone)
        {
            // Unspecified kind makes ConvertTimeToUtc treat time as wall-clock time in timeZone.
            // For example, 12:00 in a UTC+3 zone gives UtcNow 09:00, while Now keeps 12:00.
            var now = DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
            
            UtcNow = TimeZoneInfo.ConvertTimeToUtc(now, timeZone);
            Now = time;
        }
    }
}
