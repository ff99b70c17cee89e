/*
 * Downloads another player's save through the "Friend" save worker for Player.ProfileId. When the
 * save parses and its build is not newer than this client's, Player becomes the gym owner and a
 * visit event is logged. The player's own save is snapshotted when in main mode, and the remote
 * save becomes current. The command is retained across the await and released on success. On
 * failure a modal is queued, and the command fails only when the user closes it.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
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
        [Inject] public Logic.Core.Game Game { get; set; }
        [Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public IPlayerProfileManager ProfileManager { get; set; }

        public override async void Execute()
        {
            // Retained before the await so the command is not finished when Execute returns at the
            // first await.
            Retain();
            PerformingLoadingStep.Dispatch(LoadingStep.DownloadingFriend);
            SaveParsingResult save = await SavePipeline.GetSaveModelAsync(Worker, Player.ProfileId);
            if (save.HasErrors || save.IsEmpty)
            {
                NotifyUserAboutError();
                // No Release here: the command stays retained until the modal's callback calls
                // Fail.
                return;
            }
            // The save comes from a newer build than this client, so the user is offered an
            // update.
            if (save.SaveModel.CameFromNewBuild)
            {
                NotifyUserAboutNewVersion();
                return;
            }
            GymOwner.Owner = Player;
            
            Analytics.GameEvent("Visit FriendGym", 
                new GameEventParam("Level", ProfileManager.level),
                new GameEventParam("Friend Level", Player.Level));

            // The snapshot holds the player's own gym, which RestoreSaveCommand later brings back
            // through RestoreSnapshot. It must be taken before SetSave replaces the current save.
            if (Game.IsInMainMode)
            {
                SaveHolder.MakeSnapshot(Saver.CreateSave());
            }
            SaveHolder.SetSave(new RemoteSaveData(save));
            Release();
        }

        private void NotifyUserAboutError()
        {
            string header = Loc.Get("SaveGameDemoLoadingFailedHeader");
            string message = Loc.Get("SaveGameDemoLoadingFailedMessage");
            // The callback runs when the user confirms: the splash is removed, then the command
            // fails.
            ModalConfirmWindow.QueueModalConfirmMessage(header,
                message, () =>
                {
                    RemoveSplash.Dispatch();
                    Fail();
                },
                Loc.Get("idReturn"));
        }
        
        private void NotifyUserAboutNewVersion()
        {
            string header = Loc.Get("SaveGameDemoLoadingFailedHeader");
            string message = Loc.Get("FriendsGymErrorOldClient");
            ModalConfirmWindow.QueueModalConfirmMessage(header,
                message, () =>
                {
                    RemoveSplash.Dispatch();
                    Fail();
                },
                Loc.Get("idReturn"),
                () =>
                {
                    // The second button opens the store, then does the same cleanup as the first.
                    StoreOpener.OpenStore();
                    RemoveSplash.Dispatch();
                    Fail();
                },
                Loc.Get("UpdateGameButton"));
        }
    }
}
