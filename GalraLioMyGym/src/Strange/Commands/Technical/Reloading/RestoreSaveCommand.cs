/*
 * Dispatches the Loading step, then asks SaveHolder to restore its snapshot.
 * LoadAndCheckAnotherGymCommand and ReloadMyGymCommand store such snapshots.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class RestoreSaveCommand : Command
    {
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }
        
        public override void Execute()
        {
            PerformingLoadingStep.Dispatch(LoadingStep.Loading);
            SaveHolder.RestoreSnapshot();
        }
    }
}
