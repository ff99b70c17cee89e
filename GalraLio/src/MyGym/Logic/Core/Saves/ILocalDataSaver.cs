/*
 * Saves LocallySavedData, and tries to restore it, reporting success as a bool.
 */
namespace GalraLio.MyGym.Logic.Core.Saves
{
	public interface ILocalDataSaver
	{
		bool TryRestore(LocallySavedData data);
		void Save(LocallySavedData data);
	}
}
