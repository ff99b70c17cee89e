/*
 * Finishes startup and enters gameplay. It shows the default windows, loads the save and waits for
 * the in-app store unless the server API is offline. It then prepares shops, enables the camera,
 * switches to the Game state and signals that the game started. The command stays retained across
 * its awaits and is released only after GameStarted is dispatched.
 */
using System.Threading.Tasks;
using Logic.FacadesBase;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logics;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class LaunchGameCommand : Command
    {
        [Inject] public IIapStore IapStore { get; set; }
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public SwitchGameState SwitchGameState { get; set; }
        [Inject] public ShoppingProvider Shop { get; set; }
        [Inject] public GameStarted GameStarted { get; set; }
        [Inject] public ISaver Saver { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }
        [Inject] public MyGym.Network.Messages.Messaging Messaging { get; set; }
        [Inject] public AppSettings AppSettings { get; set; }
        [Inject] public LogicGuard LogicGuard { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }
        [Inject] public MyGym.Core.Analytics.IAnalytics Analytics { get; set; }
        [Inject] public IServerApi ServerApi { get; set; }

        public override async void Execute()
        {
            Retain();

            GUIRoot gui = MonoBehaviour.FindObjectOfType<GUIRoot>();
            gui.windows.OnShowDefault();

            var savedData = await SaveHolder.RetreiveAsync();
            PerformingLoadingStep.Dispatch(LoadingStep.Launching);

            // The loaded save also sets IsFirstSession, and its IsInitial flag is later passed to
            // LogicGuard and to GameStarted.
            Saver.LoadFromSave(savedData);
            Game.IsFirstSession = savedData.IsInitial;

            // Task.Yield hands control back repeatedly until the IAP store is initialized or the
            // API is offline. In offline mode, shops may therefore be prepared before the store
            // has initialized.
            while (!IapStore.IsInitialized && !ServerApi.Offline)
                await Task.Yield();

            Shop.PrepareShops();
            CameraController.instance.enabled = true;

            SwitchGameState.Dispatch(GameState.Game);

            // The save timestamp is null when the save result or its header is missing.
            LogicGuard.OnGameStarted(new GameStartedData(savedData.IsInitial, savedData.Result?.Header?.SaveTimestamp));
            // Replaces the startup upload time slice set by CheckForCorrectStartCommand with the
            // in-game value.
            QualitySettings.asyncUploadTimeSlice = AppSettings.Data.AsyncUploadTimeSliceInGame;

            GameStarted.Dispatch(savedData.IsInitial);
            Release();
        }
    }
}
