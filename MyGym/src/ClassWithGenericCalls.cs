/*
 * Holds a single method that calls the parser's generic ParseJson with InteriorShopConfig as its
 * type argument.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.DataProcessing.CSV;

public class ClassWithGenericCalls
{
    public void ParserCalls()
    {
        Parser parser = new Parser();
        parser.ParseJson<InteriorShopConfig>("");
    }
}
