/*
 * Reads and writes the player's own save at one fixed persistent path; both methods ignore the key
 * argument.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FileSystem;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves {
    
    public class LocalSaveWorker : ISaveIoWorker {
        
        public Task<byte[]> Read(string key) {
            var path = ResourcePaths.Persistent.SaveFullPath;
            // No file yet means null, not an error; read failures still throw.
            return !File.Exists(path) ? Task.FromResult((byte[]) null) : Task.FromResult(File.ReadAllBytes(path));
        }

        public Task<bool> Write(string key, byte[] data) {
            try {
                FileHelpers.SafeWriteFile(data, ResourcePaths.Persistent.SaveFullPath);
                return Task.FromResult(true);
            }
            catch (Exception exception) {
                Debug.LogError(exception);
            }

            // Reached only when the write threw.
            return Task.FromResult(false);
        }
    }
}
