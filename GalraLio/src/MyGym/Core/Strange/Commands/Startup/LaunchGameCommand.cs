/*
 * Brings the game from loading into play. It waits for the save from SaveHolder, loads it into the
 * game logic, and prepares shops, camera, ads and analytics. It then switches the state and
 * dispatches GameStarted. The command stays retained for its whole run, so it finishes only after
 * GameStarted has been dispatched. Whether the save is the initial one decides whether saving is
 * unblocked, and that flag is passed on to LogicGuard and GameStarted.
 */
using System;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Utils;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logics;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class LaunchGameCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public LaunchGameCommand() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        [Inject]
        public SaveHolder SaveHolder { get; set; }

        [Inject]
        public UnblockSaves UnblockSaves { get; set; }

        [Inject]
        public SwitchGameState SwitchGameState { get; set; }

        [Inject]
        public ShoppingProvider Shop { get; set; }

        [Inject]
        public GameStarted GameStarted { get; set; }

        [Inject]
        public ISaver Saver { get; set; }

        [Inject]
        public Game Game { get; set; }

        [Inject]
        public Messaging Messaging { get; set; }

        [Inject]
        public AppSettings AppSettings { get; set; }

        [Inject]
        public LogicGuard LogicGuard { get; set; }

        [Inject]
        public PerformingLoadingStep PerformingLoadingStep { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }
        #endregion // Injections

        #region Api
        public async override void Execute() {
            this.Retain();

            var gui = UnityEngine.Object.FindObjectOfType< GUIRoot >();
            gui.windows.OnShowDefault();

            // Waits here for the save data that SaveHolder hands out; every step below uses it.
            var data = await this.SaveHolder.RetreiveAsync();

            this.PerformingLoadingStep.Dispatch( LoadingStep.Launching );
            this.Saver.LoadFromSave( data );
            this.Game.IsInitialSave = data.IsInitial;
            this.Shop.PrepareShops();

            CameraController.instance.enabled = true;

            this.InitAdvertisementsAndAnalytics();

            // Saves are unblocked only for a non-initial save in main mode. An initial save, or
            // any other mode, skips this dispatch.
            if( !data.IsInitial && this.Game.IsInMainMode ) {
                this.UnblockSaves.Dispatch();
            }

            // Messaging is initialized only outside main mode, the opposite case from the ads
            // setup.
            if( !this.Game.IsInMainMode ) {
                this.Messaging.Init();
            }

            this.SwitchGameState.Dispatch( GameState.Game );
            this.LogicGuard.OnGameStarted( data.IsInitial );

            QualitySettings.asyncUploadTimeSlice = this.AppSettings.Data.AsyncUploadTimeSliceInGame;

            // Dispatched last, after the state switch and the quality setting, with the
            // initial-save flag, just before the command is released.
            this.GameStarted.Dispatch( data.IsInitial );
            this.Release();
        }
        #endregion // Api

        #region Logic
        private void InitAdvertisementsAndAnalytics() {
            // Ads and the analytics in-app count are set up only in main mode and only when an
            // Advertisements instance exists. The same purchase-history count goes to both.
            if( Advertisements.instance != null && this.Game.IsInMainMode ) {
                var playerProfile = this.Binder.GetInstance<GalraLio.MyGym.Logic.PlayerProfile.IPlayerProfileManager>();
                var inAppManager = this.Binder.GetInstance<InAppPurchasesProcessor>();

                Advertisements.instance.SetupCurLevel( playerProfile.level );
                Advertisements.instance.SetupInAppsCount( inAppManager.persistentData.PurchaseHistory.Count );
                Advertisements.instance.Init( playerProfile.adverticementsData );

                this.Analytics.SetInAppsCount( inAppManager.persistentData.PurchaseHistory.Count );
            }
        }
        #endregion // Logic
    }
}
