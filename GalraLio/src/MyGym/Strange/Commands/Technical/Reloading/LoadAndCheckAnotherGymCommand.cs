/*
 * Downloads another player's save through the "Friend" worker, using Player.ProfileId. On success
 * it sets that player as the gym owner and installs their save in SaveHolder. In main mode it
 * first snapshots the player's own game. The command stays retained for the whole async load, and
 * Release lets a sequence continue. If loading fails, or the save is flagged CameFromNewBuild, a
 * modal window is queued instead. The command then stays retained until a button handler removes
 * the splash and calls Fail.
 */
using System;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading
{
    public class LoadAndCheckAnotherGymCommand : Command
    {
        [Inject] public Player Player { get; set; }
        [Inject] public IStoreOpener StoreOpener { get; set; }
        [Inject] public GymOwner GymOwner { get; set; }
        [Inject("Friend")] public ISaveIoWorker Worker { get; set; }
        [Inject] public ISaver Saver { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public RemoveSplash RemoveSplash { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }
        [Inject] public Game Game { get; set; }
        [Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }

        public override async void Execute()
        {
            Retain();
            PerformingLoadingStep.Dispatch(LoadingStep.DownloadingFriend);
            SaveModel save = default;
            try
            {
                save = await SavePipeline.GetSaveModelAsync(Worker, Player.ProfileId);
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogError($"Exception during loading friend's gym: {exception}");
            }

            // An exception is only logged and leaves save null, so a thrown error and a missing
            // save both end in the same error dialog.
            if (save == null)
            {
                NotifyUserAboutError();
                return;
            }
            
            if (save.CameFromNewBuild)
            {
                NotifyUserAboutNewVersion();
                return;
            }

            // The owner is assigned only after both checks pass, so on either failure GymOwner is
            // left unchanged.
            GymOwner.Owner = Player;
            if (Game.IsInMainMode)
            {
                // The snapshot is taken before SetSave replaces the save, so the player's own
                // state is kept aside. Outside main mode no snapshot is made.
                SaveHolder.MakeSnapshot(Saver.CreateSave());
            }

            SaveHolder.SetSave(new RemoteSaveData(save));
            Release();
        }

        private void NotifyUserAboutError()
        {
            string header = Loc.Get("SaveGameDemoLoadingFailedHeader");
            string content = Loc.Get("SaveGameDemoLoadingFailedMessage");
            ModalConfirmWindow.QueueModalConfirmMessage(
                header,
                content,
                () =>
                {
                    RemoveSplash.Dispatch();
                    // Fail runs only from the button callback, so the command stays retained while
                    // the dialog is on screen.
                    Fail();
                }, Loc.Get("idReturn"), null, string.Empty,
                GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
        }
        
        private void NotifyUserAboutNewVersion()
        {
            string header = Loc.Get("SaveGameDemoLoadingFailedHeader");
            string content = Loc.Get("FriendsGymErrorOldClient");
            ModalConfirmWindow.QueueModalConfirmMessage(
                header,
                content,
                () =>
                {
                    RemoveSplash.Dispatch();
                    Fail();
                }, Loc.Get("idReturn"), 
                () =>
                {
                    StoreOpener.OpenStore();
                    RemoveSplash.Dispatch();
                    Fail();
                }, Loc.Get("UpdateGameButton"), GalraLio.MyGym.View.UI.ModalConfirmWindow.IconType.Default);
        }
    }
}
