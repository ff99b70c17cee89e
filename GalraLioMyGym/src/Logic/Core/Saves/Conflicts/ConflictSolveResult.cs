/*
 * Status of a conflict solve and the chosen save, which these solvers set only with Solved.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public class ConflictSolveResult
    {
        public ConflictSolveStatus Status { get; set; }
        public SaveData Result { get; set; }
    }
}
