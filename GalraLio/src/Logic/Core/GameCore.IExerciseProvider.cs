/*
 * Looks up an exercise by id in the shared data table, giving null when it is absent.
 */
using Data;

namespace Logic.Core
{
    public abstract partial class GameCoreBase
    {
        Exercise IExerciseProvider.GetExercise(int id)
        {
            Exercise result;
            return !DataTables.instance.exercises.TryGetValue(id, out result) ? null : result;
        }
    }
}
