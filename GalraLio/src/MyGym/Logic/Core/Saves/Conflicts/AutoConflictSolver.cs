/*
 * Picks between the local and remote save without asking the player. If both are empty the result
 * is `BothCorrupted`. If only one is empty, the other is chosen. A debug flag can force the local
 * save. Otherwise the newer save and the save with more experience are compared. The result is
 * `Solved` when they are the same save or the experience is equal, and `NotSolved` when they point
 * to different saves.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.SocialAPI;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public class AutoConflictSolver : IAutoConflictSolver
    {
        [Inject]
        public DebugSettings DebugSettings { get; set; }
            
        public ConflictSolveResult Solve(SaveData local, SaveData remote)
        {
            if (local.IsEmpty && remote.IsEmpty)
            {
                return new ConflictSolveResult
                {
                    Status = ConflictSolveStatus.BothCorrupted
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

            // Checked only after the empty cases, so the flag cannot choose an empty local save.
            if (DebugSettings.Data.UseLocalSave)
            {
                Debug.LogWarning("'Use Local Save' Flag Set - choosing local");
                return Choose(local);
            }

            SaveMetaInfo localInfo = local.Model.Meta();
            SaveMetaInfo remoteInfo = remote.Model.Meta();
                
            // A tie on `LastSave` favours the local save.
            var summon = localInfo.LastSave >= remoteInfo.LastSave ? local : remote;
            if (localInfo.Exp == remoteInfo.Exp)
            {
                return Choose(summon);
            }

            // Example: local saved later with 100 exp and remote with 120 exp; the newer save is
            // local and the higher-exp one is remote, so the result is `NotSolved`.
            var chosen = localInfo.Exp < remoteInfo.Exp ? remote : local;
            if (summon == chosen)
            {
                return Choose(chosen);
            }

            return new ConflictSolveResult
            {
                Status = ConflictSolveStatus.NotSolved
            };
        }

        private ConflictSolveResult Choose(SaveData result)
        {
            return new ConflictSolveResult
            {
                Status = ConflictSolveStatus.Solved,
                Result = result
            };
        }
    }
}
