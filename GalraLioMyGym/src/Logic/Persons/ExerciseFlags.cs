using System;

namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// Circumstances of an exercise, sent with the exercise start/finish events.
    /// </summary>
    [Flags]
    public enum ExerciseFlags
    {
        None = 0,
        /// <summary>Started while the game was not running (computed on load).</summary>
        StartsInOffline = 1 << 0,
        /// <summary>Ended while the game was not running (computed on load).</summary>
        EndsInOffline = 1 << 1,
        /// <summary>Restored from the save rather than started now.</summary>
        Restored = 1 << 2,
        /// <summary>Ended early by a skip.</summary>
        Skipped = 1 << 3,
        Skip = Skipped,
        ToSkipIt = Skipped,
    }
}
