/*
 * Reads the local save through the "Offline" worker and stores it as SaveHolder's snapshot, for a
 * later restore to load. It fails at once if the game has not started. It fails with a warning if
 * the save is empty or has errors.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class ReloadMyGymCommand : Command
    {
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }

        public override async void Execute()
        {
            if (!Game.HasStarted)
            {
                Fail();
                return;
            }
            // Retained only after the started check, so the early Fail needs no Release.
            Retain();
            
            SaveParsingResult saveModel = await SavePipeline.GetSaveModelAsync(LocalWorker);
            if (saveModel.HasErrors || saveModel.IsEmpty)
            {
                // Fail marks the command failed; Release then ends the retain taken before the
                // await.
                Fail();
                Release();
                Debug.LogWarning("Could not load local save for reloading, ignoring");
                return;
            }

            SaveHolder.MakeSnapshot(new LocalSaveData(saveModel));
            Release();
        }
    }
}
