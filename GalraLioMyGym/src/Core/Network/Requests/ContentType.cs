/*
 * A fixed set of MIME type values. The private constructor means only these three instances exist,
 * so they can be compared by reference.
 */
namespace GalraLio.MyGym.Core.Network.Requests
{
    public class ContentType
    {
        public static readonly ContentType ApplicationJson = new ContentType("application/json");
        public static readonly ContentType TextPlain = new ContentType("text/plain");
        public static readonly ContentType OctetStream = new ContentType("application/octet-stream");

        public string Value { get; }

        private ContentType(string value)
        {
            Value = value;
        }
    }
}
