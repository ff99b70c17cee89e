using System;

namespace GalraLio.MyGym.DataProcessing.CSV
{
    /// <summary>Raised by the Parser when a table or a resource cannot be read into the asked type.</summary>
    public class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }
}
