/*
 * Runs the game-mode startup and save cycle on a Unity component. Awake builds a SaveGame over
 * every IPersistent component on this object and caches the logic components, and Start then loads
 * the save. A successful or skipped load starts GameStartedJob; a failed load shows a modal that
 * ends in quitting. When no save file exists yet, the per-save setup (analytics level and
 * advertisements) waits until the SaveGame raises its creation callback. After that, LateUpdate
 * offers the save a chance to write every frame, and the save-related overrides pass straight
 * through to the SaveGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Data;
using Data.Reward;
using Data.XP;
using Logic.Facades;
using Logic.Persons;
using Logic.SportAgency.Facade;
using Logic.Quests.Facade;
using Logic.Shop;
using Logic.Serialization;
using Logic.Shop.Facade;
using Logic.Statistics;
using Logic.JuiceBar.Facade;
using Logic.Quests.SportQuest.SportLaneQuest.Facade;
using View.UI;
using Logic.Shop.Actions;
using Core;
using Core.Advertisement;
using Logic.Shop.ShopSections;
using Res;
using View;

namespace Logic.Core
{
	[AddComponentMenu( "Kingdom/Logic/Core/Game Core Game" )]
	public class GameCoreGame : GameCoreBase
	{
        /// <summary>
        /// Runs before Start, so saveGame and the cached components already exist when LoadSaveGame
        /// is called.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            // Only components on this same GameObject are collected, so a persistent component
            // placed elsewhere is not saved or loaded.
            Logic.Serialization.IPersistent[] persistents = GetComponents<Logic.Serialization.IPersistent>();

            saveGame = new SaveGame( FileSystem.ResourcePaths.Persistent.saveGameFullPath, persistents, this );
            // The handler is removed in OnDestroy, so the SaveGame keeps no reference to a
            // destroyed component.
            saveGame.onSaveGameCreated += OnSaveGameCreated;

            statistics = new StatisticsLogic();

            // Each lookup searches this GameObject only and yields null when the component is
            // absent.
            shopManager = GetComponent<IShopManager>();
            sportShop = GetComponent<LogicSportShop>();
            sportAgency = GetComponent<LogicSportAgency>();
            sportsmen = GetComponent<LogicSportsmen>();
            quests = GetComponent<LogicQuests>();
            juiceBar = GetComponent<LogicJuiceBar>();
            sportLaneQuest = GetComponent<SportLaneQuestLogic>();
            sportTimeQuest = GetComponent<SportTimeQuestLogic>();
            sportsmanTraining = GetComponent<SportsmanTrainingLogic>();
            shop = GetComponent<LogicShop>();
            shopUltimate = GetComponent<LogicUltimateShop>();

            // The shop component also serves as the in-app purchase protocol, so this line has to
            // come after shop is assigned.
            iapShopPurchaseProtocol = shop;
        }

        protected void OnDestroy()
        {
            saveGame.onSaveGameCreated -= OnSaveGameCreated;

            base.OnDestroy();
        }

        protected void Start()
        {
            base.Start();

            Debug.LogFormat( "App persistent data path is: '{0}'", Application.persistentDataPath );

            // When the load fails, neither branch below runs and GameStartedJob never starts; the
            // modal queued in LoadSaveGame is the only way forward.
            SaveGame.LoadResult loadResult = LoadSaveGame();

            if ( loadResult == SaveGame.LoadResult.Skipped || loadResult == SaveGame.LoadResult.Success )
            {
                if ( saveGame.isSaveGameExists )
                {
                    Debug.Log( "SaveGame exists, normal startup." );

                    // Per-save setup runs before the game-started job so the advertisements and
                    // analytics already see the loaded level.
                    PostLoadOrCreateSave();

                    StartCoroutine(GameStartedJob(false));
                }
                else
                {
                    Debug.Log( "SaveGame NOT exists, fast startup." );

                    // With no save yet, only the analytics level is set here; the rest of the
                    // setup runs later from OnSaveGameCreated.
                    PersistentCore.instance.analytics.SetCustomDimension( 0, global::Core.Analytics.Analytics.CustomDimension.Level, playerProfile.level );

                    StartCoroutine(GameStartedJob(true));
                }
            }
        }

        protected void LateUpdate()
        {
            base.LateUpdate();

            if ( saveGame != null )
            {
                // Called every frame; whether anything is actually written is left to
                // SaveGame.TrySave.
                saveGame.TrySave();
            }
        }

        public override bool isSaveEnabled
        {
            get { return saveGame.isSaveEnabled; }
        }

        public override void ChangeSaveGameBehaviour( SaveGameBehaviour saveGameBehaviour )
        {
            saveGame.ChangeSaveGameBehaviour( saveGameBehaviour );
        }

        public override void ScheduleSave( ScheduledSaveType scheduledSaveType )
        {
            saveGame.ScheduleSave( scheduledSaveType );
        }

        /// <summary>
        /// Forwards unchanged to SaveGame, including the onlyIfSaveQueued flag and the rollback
        /// action.
        /// </summary>
        public override bool ImmediateSaveTransaction( bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction )
        {
            return saveGame.ImmediateSaveTransaction( onlyIfSaveQueued, performAction, rollbackAction );
        }

        protected void OnSaveGameCreated()
        {
            Debug.Log( ">>> SaveGame created." );

            // The setup is the same as for a loaded save, so a newly created save gets its
            // advertisement and analytics state set up too.
            PostLoadOrCreateSave();

            base.OnSaveGameCreated();
        }

        IEnumerator AdvertisementsUpdate()
        {
			// Polls the advertisements once per second and stops for good once the singleton is
			// gone.
			while ( Application.isPlaying )
			{
				yield return new WaitForSeconds(1.0f);

				if (Advertisements.instance == null)
					break;

				Advertisements.instance.UpdateAds();
			}
        }

        private SaveGame.LoadResult LoadSaveGame()
        {
            // Cleared first so the flag is true only once the load has reached a non-failed
            // outcome.
            DebugHacks.gamePassedLoading = false;

            SaveGame.LoadResult loadResult;

            if ( saveGame != null )
            {
                loadResult = saveGame.Load( false, false, PersistentCore.instance.networkController.downloadedFileTimeStamps );

                switch ( loadResult )
                {
                    case SaveGame.LoadResult.Success:
                        DebugHacks.gameLoaded = true;
                        DebugHacks.gamePassedLoading = true;
                        Debug.Log( "Savegame loading OK." );
                        break;

                    // gamePassedLoading stays false here, unlike the Success and Skipped cases.
                    case SaveGame.LoadResult.Failed:
                        Debug.LogError( "Savegame loading Failed!" );

                        PersistentCore.instance.analytics.GameEvent( "SaveGame Load Failed", "ProfileID", PersistentCore.instance.networkController.profileId );

                        // Both buttons end by quitting, so a failed load never continues into the
                        // game.
                        PersistentCore.instance.QueueModalConfirmMessage(
                            Data.Loc.Get( "SaveGameLoadingFailedHeader" ),
                            Data.Loc.Get( "SaveGameLoadingFailedMessage" ),
                            () =>
                            {
                                string profileId = PersistentCore.instance.networkController.profileId;
                                // An empty profile id is shown as a placeholder in the support
                                // subject.
                                string subject = string.Format( "{0} save game loading failed (Player id: {1})", Application.productName, profileId != string.Empty ? profileId : "<none>" );
                                string message = string.Format( "Hello {0}!\n\n", Application.companyName );
                                PersistentCore.instance.ContactSupport( subject, message );
                                PersistentCore.Quit(true);
                            },
                            Data.Loc.Get( "ContactSupportButton" ),
                            () =>
                            {
                                PersistentCore.Quit(true);
                            },
                            Data.Loc.Get( "idQuitGame" ),
                            ModalConfirmWindow.IconType.Default );
                        break;

                    case SaveGame.LoadResult.Skipped:
                        DebugHacks.gamePassedLoading = true;
                        Debug.Log( "Demo mode Savegame loading skipped." );
                        break;
                }

                return loadResult;
            }

            // Without a SaveGame, loading counts as passed, but Failed is returned, so Start runs
            // neither startup branch.
            DebugHacks.gamePassedLoading = true;
            return SaveGame.LoadResult.Failed;
        }

        private void PostLoadOrCreateSave()
        {
            PersistentCore.instance.analytics.SetCustomDimension( 0, global::Core.Analytics.Analytics.CustomDimension.Level, playerProfile.level );

            // Advertisements are set up only when the singleton exists, and the polling coroutine
            // starts only in that case.
            if (Advertisements.instance != null)
            {
                Advertisements.instance.SetupCurLevel(playerProfile.level);
                // The count of in-app purchases comes from the shop's saved purchase history.
                Advertisements.instance.SetupInAppsCount(shop.persistentData.purchaseHistory.Count);
                Advertisements.instance.Init(playerProfile.adverticementsData);

                StartCoroutine(AdvertisementsUpdate());
            }
        }
    }
}
