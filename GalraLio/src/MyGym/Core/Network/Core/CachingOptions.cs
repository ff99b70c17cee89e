/*
 * Per-request cache settings: an on switch, the entry lifetime in seconds, and a predicate saying
 * whether an executed result may be stored.
 */
using System;

namespace GalraLio.MyGym.Core.Network.Core {
    public class CachingOptions {
        public bool Enabled { get; set; }
        public int ExpirationSeconds { get; set; }
        public Func<bool> CanBeCached { get; set; }

        public static CachingOptions NoCaching {
            get {
                return new CachingOptions {
                };
            }
        }
    }
}
