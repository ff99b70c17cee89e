/*
 * Wraps a stream for AES-CBC encryption or decryption with 128-bit blocks and PKCS7 padding, and
 * derives key bytes with PBKDF2 at 1000 iterations. Encryptor writes a fresh random IV at the
 * start of the raw stream, and Decryptor reads it back from the start, so the key is the only
 * secret both sides must share.
 */
using System.IO;
using System.Security.Cryptography;

namespace GalraLio.MyGym.Core.Encryption
{
    public static class EncryptionHelper
    {
        public static CryptoStream Encryptor(byte[] key, Stream stream, int keySize)
        {
            var aesProvider = new AesManaged
            {
                BlockSize = 128,
                KeySize = keySize,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            aesProvider.GenerateIV();
            aesProvider.Key = key;

            // The IV goes out unencrypted before any ciphertext, which is the position Decryptor
            // reads it from.
            stream.Write(aesProvider.IV, 0, aesProvider.IV.Length);
            stream.Flush();

            return new CryptoStream(stream, aesProvider.CreateEncryptor(), CryptoStreamMode.Write);
        }

        public static CryptoStream Decryptor(byte[] key, Stream stream, int keySize)
        {
            var aesProvider = new AesManaged
            {
                BlockSize = 128,
                KeySize = keySize,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            // A 128-bit block size gives a 16-byte IV, the length Encryptor wrote.
            var iv = new byte[aesProvider.BlockSize / 8];
            stream.Read(iv, 0, iv.Length);
            aesProvider.IV = iv;
            aesProvider.Key = key;

            return new CryptoStream(stream, aesProvider.CreateDecryptor(), CryptoStreamMode.Read);
        }

        public static byte[] GK(byte[] keyData, byte[] saltData, int sizeBytes)
        {
            // The same key data, salt and size always give the same bytes.
            var deriveBytes = new Rfc2898DeriveBytes(keyData, saltData, 1000);
            return deriveBytes.GetBytes(sizeBytes);
        }
    }
}
