/*
 * Stores the client and profile ids as one JSON file in a folder each subclass chooses, written
 * and read as UTF-16 text. Save copies both ids into a LocalDataSave, writes it and then lets the
 * subclass react, while TryRestore feeds the ids back through LocallySavedData's setters.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public abstract class FileLocalDataSaver : ILocalDataSaver
    {
        private const string Filename = "localdata.dat";

        protected abstract string DataLocation { get; }

        protected string FullPath { get { return DataLocation + Path.DirectorySeparatorChar + Filename; } }
        
        public bool TryRestore(LocallySavedData data)
        {
            try
            {
                var fileData = File.ReadAllBytes(FullPath);
                // Must match the Unicode encoding used in Save, or the JSON comes back garbled.
                var decodedString = System.Text.Encoding.Unicode.GetString(fileData);
                var localSave = JsonConvert.DeserializeObject<LocalDataSave>(decodedString);
                data.InitWithClientId(localSave.ClientId);
                data.SetProfileId(localSave.ProfileId);
            }
            catch (Exception exception)
            {
                // A missing file, bad JSON or an empty file (null result, then a null dereference)
                // all end here as false.
                Debug.LogWarning($"Got exception: {exception}");
                return false;
            }
            return true;
        }

        public void Save(LocallySavedData data)
        {
            var save = new LocalDataSave
            {
                ClientId = data.ClientId,
                ProfileId = data.ProfileId,
            };

            var jSave = JObject.FromObject(save);
            var dataString = jSave.ToString();
            
            FileSystem.FileHelpers.SafeWriteFile(System.Text.Encoding.Unicode.GetBytes(dataString), FullPath);
            // Runs only if the write did not throw; Save catches nothing, so write errors reach
            // the caller.
            OnFileSaved();
        }

        protected virtual void OnFileSaved() { }
    }
}
