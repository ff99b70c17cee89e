/*
 * Maps in both directions between a save's JSON object and the typed SaveModel.
 */
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Parsers
{
	public interface ISaveParser
	{
		SaveModel FromJson(JObject json);
		JObject ToJson(SaveModel saveModel);
	}
}
