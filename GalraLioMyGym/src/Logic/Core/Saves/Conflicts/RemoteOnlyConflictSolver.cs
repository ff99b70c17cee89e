/*
 * Auto solver that skips every check and always returns the remote save as Solved, even when it is
 * empty or has errors.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public class RemoteOnlyConflictSolver : IAutoConflictSolver
    {
        public ConflictSolveResult Solve(SaveData local, SaveData remote)
        {
            return new ConflictSolveResult
            {
                Result = remote,
                Status = ConflictSolveStatus.Solved,
            };
        }
    }
}
