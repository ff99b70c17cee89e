/*
 * Resolves a local versus remote save conflict synchronously, returning a ConflictSolveResult.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
	public interface IAutoConflictSolver
	{
		ConflictSolveResult Solve(SaveData local, SaveData remote);
	}
}
