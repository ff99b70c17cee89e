namespace GalraLio.MyGym.Data.Person
{
    /// <summary>What a character is doing in its life in the gym, from spawn to leaving.</summary>
    public enum PersonState
    {
        Spawned,
        Entering,
        InQueue,
        Idle,
        WorkoutPending,
        Workout,
        ExerciseComplete,
        Refused,
        Leaving,
        Sentenced,
        N00,
    }
}
