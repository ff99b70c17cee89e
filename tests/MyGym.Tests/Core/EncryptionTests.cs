/*
 * Checks three things about EncryptionHelper: a key made by GK and a stream written through its
 * Encryptor can be read back through its Decryptor as the same plain bytes, and two encryptions of
 * the same bytes with the same key give different outputs.
 */
using System.IO;
using System.Text;
using GalraLio.MyGym.Core.Encryption;
using Xunit;

namespace MyGym.Tests.Core
{
    public class EncryptionTests
    {
        [Fact]
        public void SaveEncryptionRoundTripsAndNeverRepeatsCiphertext()
        {
            byte[] key = EncryptionHelper.GK(Encoding.UTF8.GetBytes("made-up key"), Encoding.UTF8.GetBytes("made-up salt"), 32);
            byte[] plain = Encoding.UTF8.GetBytes("{\"header\":{\"version\":1}}");

            byte[] Encrypt()
            {
                var file = new MemoryStream();
                using (var crypto = EncryptionHelper.Encryptor(key, file, 256))
                {
                    crypto.Write(plain, 0, plain.Length);
                }
                // MemoryStream.ToArray still returns the written bytes even if disposing crypto
                // has closed file.
                return file.ToArray();
            }

            byte[] first = Encrypt();
            Assert.NotEqual(first, Encrypt());

            using var reader = EncryptionHelper.Decryptor(key, new MemoryStream(first), 256);
            var back = new MemoryStream();
            reader.CopyTo(back);
            Assert.Equal(plain, back.ToArray());
        }
    }
}
