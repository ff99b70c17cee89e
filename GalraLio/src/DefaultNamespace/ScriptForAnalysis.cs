/*
 * Calls the config parser's generic string-to-objects method with an empty string three times,
 * with int, this class and the data tables type as the type arguments.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.DataProcessing.CSV;

namespace DefaultNamespace
{
	public class ScriptForAnalysis
	{
		public void ParserCalls()
		{
			IConfigParser parser = new Parser();
			parser.ParseStringToObjects<int>(string.Empty);

			parser.ParseStringToObjects<ScriptForAnalysis>(string.Empty);

			parser.ParseStringToObjects<DataTables>(string.Empty);
		}
	}
}
