namespace GalraLio.MyGym.Data.Person
{
    /// <summary>How a character walks to a destination, and how it retries when the way is blocked.</summary>
    public interface IMovementSettingsInfo
    {
        MovementMode mode { get; }
        bool blendAnimations { get; }
        int priorityDelta { get; }
        /// <summary>How many times to retry a failed move; -1 for no limit.</summary>
        int numRetries { get; }
        /// <summary>Seconds to wait before a retry.</summary>
        float retryDelay { get; }
    }
}
