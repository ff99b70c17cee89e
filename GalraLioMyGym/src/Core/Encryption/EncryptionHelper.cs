/*
 * Wraps streams in AES in CBC mode with PKCS7 padding and 128-bit blocks, and derives keys with
 * PBKDF2. Encryptor generates a random IV and writes it in clear before the ciphertext. Decryptor
 * reads that IV back from the start of the stream, so the two only work as a pair on this layout.
 * GK derives sizeBytes bytes with Rfc2898DeriveBytes at 1000 iterations.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace GalraLio.MyGym.Core.Encryption
{
    public static class EncryptionHelper
    {
        public static CryptoStream Encryptor(byte[] key, Stream stream, int keySize)
        {
            AesManaged aesManaged = new AesManaged
            {
                BlockSize = 128,
                KeySize = keySize,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            aesManaged.GenerateIV();
            aesManaged.Key = key;
            stream.Write(aesManaged.IV, 0, aesManaged.IV.Length);
            stream.Flush();
            return new CryptoStream(stream, aesManaged.CreateEncryptor(), CryptoStreamMode.Write);
        }

        public static CryptoStream Decryptor(byte[] key, Stream stream, int keySize)
        {
            AesManaged aesManaged = new AesManaged
            {
                BlockSize = 128, 
                KeySize = keySize,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };

            // 128 / 8 gives 16 bytes, the same length as the IV that Encryptor writes ahead of the
            // data.
            byte[] iv = new byte[aesManaged.BlockSize / 8];
            stream.Read(iv, 0, iv.Length);
            aesManaged.IV = iv;
            aesManaged.Key = key;
            return new CryptoStream(stream, aesManaged.CreateDecryptor(), CryptoStreamMode.Read);
        }

        public static byte[] GK(byte[] keyData, byte[] saltData, int sizeBytes)
        {
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(keyData, saltData, 1000);
            return deriveBytes.GetBytes(sizeBytes);
        }
    }
}
