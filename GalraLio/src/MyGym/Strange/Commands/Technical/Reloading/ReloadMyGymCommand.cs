/*
 * Reads the player's own save through the local worker and stores it as SaveHolder's snapshot,
 * keeping the command retained during the async read.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using UnityEngine;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class ReloadMyGymCommand : Command
    {
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject] public Game Game { get; set; }

        public override async void Execute()
        {
            // Before the game has started, the command fails without reading anything.
            if (!Game.HasStarted)
            {
                Fail();
                return;
            }
            
            Retain();
            SaveModel localSave = await SavePipeline.GetSaveModelAsync(LocalWorker, null);
            // A missing local save fails the command, releases the retain taken above, and logs a
            // warning instead of taking a snapshot.
            if (localSave == null)
            {
                Fail();
                Release();
                Debug.LogWarning("Could not load local save for reloading, ignoring");
                return;
            }
            
            SaveHolder.MakeSnapshot(new LocalSaveData(localSave));
            Release();
        } 
    }
}
