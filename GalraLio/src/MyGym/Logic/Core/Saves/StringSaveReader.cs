/*
 * Treats the key itself as the save content; a null key throws, and text that is not valid base64
 * throws FormatException synchronously.
 */
using System;
using System.Threading.Tasks;

namespace GalraLio.MyGym.Logic.Core.Saves {
    
    /// <summary>
    /// This class is for reading game's save from base64 encoded string.
    /// </summary>
    public class StringSaveReader : ISaveIoReader {

        public Task<byte[]> Read(string key = null) {
            return key == null ? throw new ArgumentNullException() : Task.FromResult(Convert.FromBase64String(key));
        }
    }
}
