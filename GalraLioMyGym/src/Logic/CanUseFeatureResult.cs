/*
 * Value returned by a feature-availability check: one ResultType plus a level, which is 0 when the
 * single-argument constructor is used.
 */
using System;

namespace GalraLio.MyGym.Logic
{
    public struct CanUseFeatureResult
    {
        public enum ResultType
        {
            DependencyLocked,
            LockedNeededLevel,
            AvailableForUnlock,
            Pending,
            CanUse
        }

        public ResultType Type { get; }
        public int Level { get; }

        public CanUseFeatureResult(ResultType type, int level)
        {
            Type = type;
            Level = level;
        }

        public CanUseFeatureResult(ResultType type)
        {
            Type = type;
            Level = 0;
        }
        
        public bool CanUse => Type == ResultType.CanUse;
        /// <summary>
        /// Pending is left out of both checks, so a Pending result is neither usable nor locked.
        /// </summary>
        public bool IsLocked => Type == ResultType.DependencyLocked || Type == ResultType.AvailableForUnlock || Type == ResultType.LockedNeededLevel;
    }
}
