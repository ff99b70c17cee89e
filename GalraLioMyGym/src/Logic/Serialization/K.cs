/*
 * Holds one static read-only eight-byte array for shared use.
 */
namespace GalraLio.MyGym.Logic.Serialization
{
    public static class K
    {
        public static readonly byte[] sgs = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    }
}
