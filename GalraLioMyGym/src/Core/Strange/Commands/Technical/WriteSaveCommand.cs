/*
 * Writes the injected save to local and remote storage and reports the outcome through the
 * injected Transaction. In a read-only game nothing is written and the transaction succeeds.
 * Otherwise the save is converted to JSON and packed once, then written locally. The transaction
 * completes with the local result before the same bytes are sent to the remote worker.
 */
using System.Diagnostics;
using System.IO;
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public class WriteSaveCommand : Command
	{
		[Inject] public Logic.Core.Saves.Data.SaveData SaveData { get; set; }

		[Inject] public Transaction Transaction { get; set; }

		[Inject] public SavePipeline SavePipeline { get; set; }

		[Inject] public LocallySavedData LocallySavedData { get; set; }

		[Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }

		[Inject("Online")] public ISaveIoWorker RemoteWorker { get; set; }

		[Inject] public ISavePacker SavePacker { get; set; }

		[Inject] public ISaveParser SaveParser { get; set; }

		[Inject] public Logic.Core.Game Game { get; set; }

		public override async void Execute()
		{
			if (Game.IsReadOnly)
			{
				Transaction.CompleteSuccessfuly();
				return;
			}

			var json = SaveParser.ToJson(SaveData.Result);
			var rawData = SavePacker.Pack(json);
			
			// The transaction outcome depends only on the local write; the remote write comes
			// afterwards and its result does not affect it.
			bool wroteLocally = await LocalWorker.Write(LocallySavedData.ClientId, rawData);
			if (wroteLocally)
				Transaction.CompleteSuccessfuly();
			else
				Transaction.CompleteWithError();

			await RemoteWorker.Write(LocallySavedData.ClientId, rawData);
		}

		/// <summary>
		/// Calls to this method, argument evaluation included, are removed from builds without the
		/// DEBUG symbol.
		/// </summary>
		[Conditional("DEBUG")]
		void WriteUnpackedSaveAsJson(Logic.Core.Saves.Data.SaveData result)
		{
			File.WriteAllText($"{UnityEngine.Application.persistentDataPath}/savefile.unpacked.json",
				SavePipeline.ToJson(result.Result));
		}
	}
}
