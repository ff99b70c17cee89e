/*
 * Serializes the current save model to JSON and packs it into bytes. It writes those bytes first
 * through the local worker and then through the remote worker. The injected shop transaction is
 * settled by the local result alone. In a read-only game nothing is written, and the transaction
 * is still completed successfully.
 */
using System.Diagnostics;
using System.IO;
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class WriteSaveCommand : Command
    {
        [Inject] public SaveData SaveData { get; set; }
        [Inject] public GalraLio.MyGym.Logic.Shop.Facade.Transaction Transaction { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject] public LocallySavedData LocallySavedData { get; set; } 
        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject("Online")] public ISaveIoWorker RemoteWorker { get; set; }
        [Inject] public ISavePacker SavePacker { get; set; }
        [Inject] public ISaveParser SaveParser { get; set; }
        [Inject] public GalraLio.MyGym.Logic.Core.Game Game { get; set; }

        public override async void Execute()
        {
            if (Game.IsReadOnly)
            {
                Transaction.CompleteSuccessfuly();
                return;
            }
                
            // The parser's JSON is what gets packed, so the stored bytes are in packed form rather
            // than plain text.
            byte[] saveBytes = SavePacker.Pack(SaveParser.ToJson(SaveData.Model));
            // The transaction is completed or errored before the remote write starts. The outcome
            // of the remote write is not checked.
            if (await LocalWorker.Write(LocallySavedData.ClientId, saveBytes))
            {
                Transaction.CompleteSuccessfuly();
            }
            else
            {
                Transaction.CompleteWithError();
            }
            
            // The remote write uses the same packed bytes and the same client id as the local
            // write.
            await RemoteWorker.Write(LocallySavedData.ClientId, saveBytes);
        }

        /// <summary>
        /// Calls to this method are dropped unless DEBUG is defined. It writes the model as
        /// readable JSON to the app's persistent data folder.
        /// </summary>
        [Conditional("DEBUG")]
        private void WriteUnpackedSaveAsJson(SaveData result)
        {
            File.WriteAllText(
                $"{Application.persistentDataPath}/savefile.unpacked.json",
                SavePipeline.ToJson(result.Model));
            }
    }
}
