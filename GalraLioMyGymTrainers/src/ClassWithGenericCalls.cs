/*
 * Its only method constructs a CSV Parser and keeps no reference to it.
 */
using GalraLio.MyGym.DataProcessing.CSV;




public class ClassWithGenericCalls
{
    public ClassWithGenericCalls()
    {
    }
    
    public void ParserCalls()
    {
        var parser = new Parser();
    }
}
