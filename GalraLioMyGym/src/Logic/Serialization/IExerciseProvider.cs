using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// Looks an exercise up by id (save-game JSON stores exercises by id); null for an unknown id.
    /// </summary>
    public interface IExerciseProvider
    {
        Exercise GetExercise(int id);
    }
}
