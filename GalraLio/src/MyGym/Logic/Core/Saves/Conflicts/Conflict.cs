/*
 * `RemoteOnlyConflictSolver` always picks the remote save and does not check whether either save
 * is empty. `ConflictSolveResult` carries a status and the chosen save. `Result` stays null when
 * `AutoConflictSolver` returns `BothCorrupted` or `NotSolved`.
 */
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public class RemoteOnlyConflictSolver : IAutoConflictSolver
    {
        public ConflictSolveResult Solve(SaveData local, SaveData remote)
        {
            return new ConflictSolveResult
            {
                Result = remote,
                Status = ConflictSolveStatus.Solved
            };
        }
    }

    public class ConflictSolveResult
    {
        public ConflictSolveStatus Status { get; set; }
        public SaveData Result { get; set; }
    }
}
