/*
 * IDateTime backed directly by the system clock: Now and UtcNow re-read DateTime.Now and
 * DateTime.UtcNow on every access, and the bounds forward DateTime's own.
 */
using System;

namespace GalraLio.MyGym.Core
{
    public class RealDateTime : IDateTime
    {
        public DateTime Now
        {
            get => DateTime.Now;
        }

        public DateTime UtcNow
        {
            get => DateTime.UtcNow;
        }

        public DateTime MinValue
        {
            get => DateTime.MinValue;
        }
        public DateTime MaxValue
        {
            get => DateTime.MaxValue;
        }
    }
}
