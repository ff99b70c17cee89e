/*
 * Writes raw save bytes under a key asynchronously, reporting success as a bool.
 */
using System.Threading.Tasks;

namespace GalraLio.MyGym.Logic.Core.Saves
{
	public interface ISaveIoWriter
	{
		Task<bool> Write(string key, byte[] data);
	}
}
