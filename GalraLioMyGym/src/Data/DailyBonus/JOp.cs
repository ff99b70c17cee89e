namespace GalraLio.MyGym.Data.DailyBonus
{
    /// <summary>How a JMath turns its Data values into a number.</summary>
    public enum JOp
    {
        /// <summary>The first value as it is.</summary>
        Data,
        /// <summary>Between the first two values, by the quest's complexity.</summary>
        Lerp,
        /// <summary>Taken from the player's level.</summary>
        Level,
        /// <summary>A random number from the first value up to (not including) the second.</summary>
        Range,
        /// <summary>One of the values, picked at random.</summary>
        Random,
    }
}
