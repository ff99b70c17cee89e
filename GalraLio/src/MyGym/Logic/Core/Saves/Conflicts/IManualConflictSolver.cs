/*
 * Resolves a local versus remote save conflict asynchronously, yielding a single SaveData.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
	public interface IManualConflictSolver
	{
		Task<SaveData> Solve(SaveData local, SaveData remote);
	}
}
