/*
 * Central logic component that other systems reach through the static instance and the IGameCore
 * interface. Awake records this object as the instance, takes the profile, person, equipment and
 * room managers from the same GameObject, and subscribes to PersistentCore's restart notice, which
 * it passes on through onWillRestartGame. Coroutines requested through IGameCore before the game
 * has started wait in pendingJobs. A derived class starts GameStartedJob, which sets
 * isGameStarted, starts the waiting jobs and then raises onGameStarted. Saving is left to derived
 * classes through the abstract members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logic.PlayerProfile;
using Logic.Serialization;
using Logic.Shop;
// ReSharper disable NotAccessedField.Global
// ReSharper disable NotAccessedField.Local

namespace Logic.Core
{
    public abstract partial class GameCoreBase : MonoBehaviour, IGameCore, IExerciseProvider, IEstateTypeProvider
    {
        /// <summary>
        /// Set in Awake and read by the static helpers of this class; it holds the core that awoke
        /// most recently.
        /// </summary>
        protected static GameCoreBase instance= null;

        public Logic.PlayerProfile.IPlayerProfileManager   playerProfile   { get; protected set; }
        public Logic.Persons.IPersonManager      personManager    { get; protected set; }
        public Logic.Estate.IEquipmentManager    equipmentManager { get; protected set; }
        public Logic.Rooms.IRoomManager          roomManager      { get; protected set; }
        public Logic.Shop.IShopManager           shopManager      { get; protected set; }

        public Logic.Facades.LogicSportShop     sportShop        { get; protected set; }
        public Logic.SportAgency.Facade.LogicSportAgency sportAgency     { get; protected set; }
        public Logic.Facades.LogicSportsmen     sportsmen        { get; protected set; }
        public Logic.Quests.Facade.LogicQuests   quests           { get; protected set; }
        public Logic.JuiceBar.Facade.LogicJuiceBar juiceBar         { get; protected set; }
        public Logic.Quests.SportQuest.SportLaneQuest.Facade.SportLaneQuestLogic sportLaneQuest { get; protected set; }
        public Logic.Facades.SportTimeQuestLogic sportTimeQuest  { get; protected set; }
        public Logic.Facades.SportsmanTrainingLogic sportsmanTraining  { get; protected set; }
        public Logic.Shop.Facade.LogicShop shop             { get; protected set; }
        public Logic.Shop.Facade.LogicUltimateShop shopUltimate       { get; protected set; }


        /// <summary>
        /// The core implements IEstateTypeProvider and IExerciseProvider itself, so both properties
        /// return this and lookups go to the explicit interface methods.
        /// </summary>
        public IEstateTypeProvider estateTypeProvider
        {
            get { return this;}
        }

        public IExerciseProvider exerciseProvider
        {
            get { return this;}
        }

        /// <summary>
        /// Read from roomManager on every access, so it can only be used after Awake has fetched
        /// the room manager; the equipment protocol below follows the same rule.
        /// </summary>
        public IShopPurchaseProtocol wallFloorShopPurchaseProtocol
        {
            get { return roomManager.purchaseProtocol;}
        }

        public IShopPurchaseProtocol equipmentDecorShopPurchaseProtocol
        {
            get { return equipmentManager.purchaseProtocol;}
        }

        public IShopPurchaseProtocol iapShopPurchaseProtocol { get; protected set; }

        public Logic.Statistics.StatisticsLogic statistics { get; protected set; }

        public bool isGameStarted { get; protected set; }

        public event SaveGameCreatedEvent onSaveGameCreated;

        public event WillRestartGameEvent onWillRestartGame;

        public event GameStartedEvent onGameStarted;

        public abstract bool isSaveEnabled { get; }

        protected Serialization.SaveGame saveGame= null;

        public abstract void ChangeSaveGameBehaviour(SaveGameBehaviour saveGameBehaviour);
        public abstract void ScheduleSave(ScheduledSaveType scheduledSaveType);
        public abstract bool ImmediateSaveTransaction(bool onlyIfSaveQueued, Func<bool> performAction, Action rollbackAction);


        /// <summary>
        /// Holds coroutines requested before isGameStarted is true; GameStartedJob starts all of
        /// them and then empties the list.
        /// </summary>
        protected List<IEnumerator> pendingJobs= new List<IEnumerator>(64);

        /// <summary>
        /// Components are looked up on this GameObject only, and one that is not found leaves its
        /// property null. The other manager and facade properties are not assigned in this method.
        /// </summary>
        protected void Awake()
        {
            instance= this;
            playerProfile   = GetComponent<Logic.PlayerProfile.IPlayerProfileManager>();
            personManager    = GetComponent<Logic.Persons.IPersonManager>();
            equipmentManager = GetComponent<Logic.Estate.IEquipmentManager>();
            roomManager      = GetComponent<Logic.Rooms.IRoomManager>();

            global::Core.PersistentCore.instance.onWillRestartGame += OnWillRestartGame;
        }

        /// <summary>
        /// Removes the handler added in Awake so PersistentCore no longer calls into a destroyed
        /// core.
        /// </summary>
        protected void OnDestroy()
        {
            global::Core.PersistentCore.instance.onWillRestartGame -= OnWillRestartGame;
        }

        protected void Start()
        {
        }

        protected void LateUpdate()
        {
            // Asks Settings to save once per frame, after the Update calls.
            global::Core.Settings.TrySave();
        }

        /// <summary>
        /// Explicit interface method: callers that go through IGameCore are gated by isGameStarted,
        /// while calls made inside this class reach MonoBehaviour.StartCoroutine directly.
        /// </summary>
        void IGameCore.StartCoroutine(IEnumerator coroutine)
        {
            if(isGameStarted)
            {
                StartCoroutine(coroutine);
            }
            else
            {
                pendingJobs.Add(coroutine);
            }
        }

        void IGameCore.StopCoroutine(IEnumerator coroutine)
        {
            if(isGameStarted)
            {
                StopCoroutine(coroutine);
            }
            else
            {
                // Before the start a queued coroutine has never run, so taking it out of the queue
                // is enough; Remove does nothing if it was not queued.
                pendingJobs.Remove(coroutine);
            }
        }

        /// <summary>
        /// Not gated by isGameStarted: the action runs one frame later, even before the game has
        /// started.
        /// </summary>
        void IGameCore.DelayedInvoke(Action action)
        {
            StartCoroutine(DelayedInvokeCoroutine(action));
        }

        protected void OnSaveGameCreated()
        {
            if(onSaveGameCreated == null) return;
            onSaveGameCreated();
        }

        /// <summary>
        /// Waits one frame first. isGameStarted is set before the loop so that a job which requests
        /// another coroutine through IGameCore during its first step starts that coroutine
        /// directly, instead of adding to the list being iterated. An exception is logged and skips
        /// the remaining steps.
        /// </summary>
        protected IEnumerator GameStartedJob(bool isFreshInstall)
        {
            yield return null;
            try
            {
                isGameStarted= true;

                foreach(IEnumerator coroutine in pendingJobs)
                {
                    StartCoroutine(coroutine);
                }
                pendingJobs.Clear();

                // Subscribers are raised only after the queued jobs have been started.
                if(onGameStarted == null) { }
                else
                {
                    onGameStarted(isFreshInstall);
                }

                // HACK сперва сцену в нужное сотояние перевели а потом камерой полюбовались
                global::Core.PersistentCore.instance.NotifyGameStarted(isFreshInstall, () =>
                {
                    if(View.CameraHelpers.CameraController.instance != null)
                    {
                        View.CameraHelpers.CameraController.instance.enabled= true;
                    }
                    else
                    {
                        Debug.LogError("No CameraController instance found at the start of game!");
                    }
                });
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }

        private IEnumerator DelayedInvokeCoroutine(Action action)
        {
            yield return null;
            if(action != null)
            {
                action();
            }
        }

        private void OnWillRestartGame(global::Core.GameMode mode, global::Core.DemoLevelSource demoLevelSource)
        {
            if(onWillRestartGame == null)
            {
                return;
            }

            onWillRestartGame(mode, demoLevelSource);
        }
    }
}
