namespace GalraLio.MyGym.Logic.Core
{
    /// <summary>
    /// Why the game scene is being loaded (Game.LoadReason); the splash is removed differently
    /// for each.
    /// </summary>
    public enum LoadReason
    {
        /// <summary>Start of the game or a reload of the player's gym.</summary>
        General,
        /// <summary>Reload after a long pause.</summary>
        Pause,
        /// <summary>Going to a friend's gym.</summary>
        Friend,
        /// <summary>Coming back from a friend's gym.</summary>
        AfterFriend
    }
}
