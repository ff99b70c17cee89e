/*
 * Exposes one shared static byte array through a read-only field.
 */
namespace GalraLio.MyGym.Core.Network
{
    public static class K
    {
        public static readonly byte[] cids = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
    }
}
