/*
 * Reads raw save bytes asynchronously; the key is optional and defaults to null.
 */
using System.Threading.Tasks;

namespace GalraLio.MyGym.Logic.Core.Saves
{
	public interface ISaveIoReader
	{
		Task<byte[]> Read(string key = null);
	}
}
