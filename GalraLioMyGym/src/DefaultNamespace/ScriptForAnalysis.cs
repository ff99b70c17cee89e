/*
 * Creates a Parser through IConfigParser and calls ParseStringToObjects with an empty string for
 * int, for this class and for DataTables, discarding every result.
 */
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Data;

namespace DefaultNamespace
{
    public class ScriptForAnalysis
    {
        public void ParserCalls()
        {
            IConfigParser parser = new Parser();
    
            parser.ParseStringToObjects<int>("");
            parser.ParseStringToObjects<ScriptForAnalysis>("");
            parser.ParseStringToObjects<DataTables>("");
        }
    }
}
