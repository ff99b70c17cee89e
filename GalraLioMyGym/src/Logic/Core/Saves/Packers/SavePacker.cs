/*
 * Converts a save between a JObject and bytes. Packing writes the JSON as BSON through an LZ4
 * compressor into an encryptor over a memory stream, and unpacking runs the same streams in
 * reverse. Both need the Key property, which loads the key resource on first use and caches the
 * result for later calls.
 */
using System;
using System.IO;
using LZ4;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Core.Encryption;
using GalraLio.MyGym.Logic.Serialization;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves.Packers
{
    /// <summary>
    /// The save's raw bytes: the JSON written as BSON, LZ4-compressed, then encrypted with the key
    /// kept in the resources (Keys/saveGameKey), the same chain as the older SaveGame file.
    /// Without a key resource nothing can be packed or unpacked.
    /// </summary>
    public class SavePacker : ISavePacker
    {
        /// <summary>Key size in bits.</summary>
        private const int EncKeySize = 128;

        private byte[] key;

        public JObject Unpack(byte[] raw)
        {
            // The streams run from the inside out: decrypt the raw bytes, decompress them, then
            // parse the BSON, with dates read as UTC to match Pack.
            using (var input = new MemoryStream(raw))
            using (var decrypted = EncryptionHelper.Decryptor(Key, input, EncKeySize))
            using (var lz4Input = new LZ4Stream(decrypted, LZ4StreamMode.Decompress))
            using (var reader = new BsonDataReader(lz4Input) { DateTimeKindHandling = DateTimeKind.Utc })
            {
                return JObject.Load(reader);
            }
        }

        public byte[] Pack(JObject json)
        {
            // This stream is outside the using block because its bytes are taken after the inner
            // streams are disposed.
            var output = new MemoryStream();
            using (var encrypted = EncryptionHelper.Encryptor(Key, output, EncKeySize))
            using (var lz4Output = new LZ4Stream(encrypted, LZ4StreamMode.Compress, LZ4StreamFlags.HighCompression))
            using (var writer = new BsonDataWriter(lz4Output) { DateTimeKindHandling = DateTimeKind.Utc })
            {
                json.WriteTo(writer);
                writer.Flush();
            }

            // By this point the using block has closed the writer and streams, so their buffered
            // output has reached the memory stream; ToArray still works on a closed MemoryStream.
            return output.ToArray();
        }

        private byte[] Key
        {
            get
            {
                if (key != null)
                {
                    return key;
                }

                var resource = Resources.Load(global::FileSystem.ResourcePaths.Persistent.keysResFolder +
                                              global::FileSystem.ResourcePaths.Persistent.saveGameKeyResource) as TextAsset;
                // Fewer than 8 bytes counts as missing. The exception reaches both Pack and
                // Unpack, and because nothing is cached, each later call tries the load again.
                if (resource == null || resource.bytes == null || resource.bytes.Length < 8)
                {
                    throw new InvalidOperationException("Save key resource is missing, saves cannot be read or written.");
                }

                // EncKeySize / 8 passes 16 as the last argument.
                key = EncryptionHelper.GK(resource.bytes, K.sgs, EncKeySize / 8);
                return key;
            }
        }
    }
}
