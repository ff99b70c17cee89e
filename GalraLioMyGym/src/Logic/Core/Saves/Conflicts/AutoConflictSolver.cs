/*
 * Picks between a local and a remote save without asking the player, or reports why it cannot.
 * Solve runs ordered checks: both saves with errors, both empty, one empty, the debug local-save
 * flag, then a comparison of save metadata. The first check that applies decides, and every chosen
 * save is wrapped by Choose with status Solved.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public class AutoConflictSolver : IAutoConflictSolver
    {
        [Inject]
        public DebugSettings DebugSettings { get; set; }

        public ConflictSolveResult Solve(SaveData local, SaveData remote)
        {
            // This needs both saves to have errors; a single save with errors does not stop the
            // checks below.
            if (local.HasErrors && remote.HasErrors)
            {
                return new ConflictSolveResult
                {
                    Status = ConflictSolveStatus.BothCorrupted,
                };
            }

            if (local.IsEmpty && remote.IsEmpty)
            {
                return new ConflictSolveResult
                {
                    Status = ConflictSolveStatus.BothEmpty,
                };
            }

            if (local.IsEmpty)
            {
                return Choose(remote);
            }

            if (remote.IsEmpty)
            {
                return Choose(local);
            }

            if (DebugSettings.Data.UseLocalSave)
            {
                Debug.LogWarning("'Use Local Save' Flag Set - choosing local");

                return Choose(local);
            }

            var localMeta = local.Result.Meta();
            var remoteMeta = remote.Result.Meta();

            // Ties on LastSave favour the local save.
            var lastSave = localMeta.LastSave >= remoteMeta.LastSave ? local : remote;

            if (localMeta.Exp == remoteMeta.Exp)
            {
                return Choose(lastSave);
            }

            // Exp differs at this point, so there is no tie here. Example: local Exp 500 saved
            // yesterday and remote Exp 300 saved today give lastSave remote and hightLevel local,
            // so NotSolved is returned.
            var hightLevel = localMeta.Exp >= remoteMeta.Exp ? local : remote;
            if (lastSave == hightLevel)
            {
                return Choose(hightLevel);
            }
            return new ConflictSolveResult
            {
                Status = ConflictSolveStatus.NotSolved,
            };
        }

        private ConflictSolveResult Choose(SaveData result)
        {
            return new ConflictSolveResult
            {
                Status = ConflictSolveStatus.Solved,
                Result = result,
            };
        }
    }
}
