/*
 * Converts in both directions between raw packed bytes and a save's JSON object.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Packers
{
	public interface ISavePacker
	{
		JObject Unpack(byte[] raw);
		byte[] Pack(JObject json);
	}
}
