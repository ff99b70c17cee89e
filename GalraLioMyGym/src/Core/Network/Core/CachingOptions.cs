/*
 * Per-request caching switches that RequestCache reads; NoCaching returns a fresh instance with
 * caching off and no CanBeCached predicate.
 */
using System;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class CachingOptions
    {
        public bool Enabled { get; set; }
        public int ExpirationSeconds { get; set; }
        public Func<bool> CanBeCached { get; set; }

        public static CachingOptions NoCaching
        {
            get { return new CachingOptions(); }
        }
    }
}
