/*
 * Calls the JSON parser with GeneralWoFConfig as the type argument on an empty string.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.WheelOfFortune;

public class ClassWithGenericCalls
{
    public void ParserCalls()
    {
        var parser = new Parser();
        parser.ParseJson<GeneralWoFConfig>("");
    }
}
