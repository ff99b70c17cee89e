/*
 * Converts a save held as a JSON object to the latest format.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
	public interface ISaveConverter
	{
		JObject ConvertToLatest(JObject json);
	}
}
