/*
 * Runs the sport agency feature, which has two kinds of slots. Sell slots take idle sportsmen from
 * the sports club and later pay coins when claimed. Buy slots offer randomly generated sportsmen
 * for a price. All state lives in one save model: Deserialize hands it in, Serialize returns it,
 * and InitDefaultData creates it when the player levels up into the feature or when a load finds
 * it missing. A coroutine polls the buy-slot timer every frame; when the timer runs out, it
 * regenerates the buy slots from the sportsman types the current level allows and then restarts
 * itself. Click handlers spend or grant currency through the profile and rewarder, then ask the
 * presenter to redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;
using TimeSpan = System.TimeSpan;

namespace GalraLio.MyGym.Logic.SportAgency.Facade
{
    using EstateMoney = Data.Cost;    

    public class LogicSportAgency :
        LogicComponent<PresentationSportAgency, LogicSportAgency>,
        IPersistent<SportAgencySaveModel>
    {
        #region Data
        /// <summary>
        /// Null until a save is deserialized or default data is created. The slot properties and
        /// click handlers dereference it without a null check, so they must not run before then.
        /// </summary>
        private SportAgencySaveModel data;
        #endregion

        #region Injects
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IRewarder Rewarder { get; set; }

        [Inject]
        public IWallet Wallet { get; set; }

        [Inject]
        public LogicSportsmen LogicSportsmen { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Relays the global room-size event, but only for the sports club room (see
        /// OnRoomSizeUpdated).
        /// </summary>
        public event Action<Room> onRoomSizeUpdated;
        #endregion


        #region Properties
        /// <summary>
        /// Recomputed on every read by scanning the sell slots.
        /// </summary>
        public int slotsSellAvailable { get { return GetSlotsSellAvailable(); } }

        /// <summary>
        /// Assigned in Subscribe and still null before it runs. UnlockSell_Click charges this
        /// price.
        /// </summary>
        public EstateMoney unlockSlotCost { get; private set; }

        public GalraLio.MyGym.Core.Timer.TimerFloat timerBuySlots { get { return data.timerBuySlots; } }

        public List<SportAgencySellSlot> slotsSell { get { return data.slotsSell; } }

        public List<SportAgencyBuySlot> slotsBuy { get { return data.slotsBuy; } }

        public Priority LoadPriority => Priority.Simple;

        /// <summary>
        /// The checks run in order. While the sports club is unexpanded, the result is
        /// DependencyLocked even if the level is also too low. The level check passes the required
        /// start level along with its result.
        /// </summary>
        public CanUseFeatureResult CanUseMyFeature
        {
            get
            {
                // Need to unlock sports club first!
                if (RoomManager.Get<GalraLio.MyGym.Logic.Rooms.Types.SportClubRoom>().ExpandLevel == 0)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked);

                // Need to reach start level
                if (PlayerProfile.level < DataTables.instance.balanceData.Agency.startLevel)
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel,
                        DataTables.instance.balanceData.Agency.startLevel);

                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
            }
        }
        #endregion


        #region base
        protected override void Subscribe(PresentationSportAgency presentationAgency)
        {
            base.Subscribe(presentationAgency);

            // A fixed price of 20 with the bucks-only cost type.
            unlockSlotCost = new EstateMoney(EstateMoney.CostType.BucksOnly, 20, 0);
        }

        protected override void Start()
        {
            base.Start();

            // These subscriptions are paired with the removals in CleanUp, so the handlers stop
            // firing on this component after cleanup.
            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event += OnRoomSizeUpdated;
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event -= OnRoomSizeUpdated;
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
        }
        #endregion


        #region Methods
        private void OnLevelUp(int level)
        {
            // Defaults are created only when nothing was loaded, so a level-up never replaces an
            // existing save.
            if (data == null && CanUseMyFeature.Level <= level)
            {
                InitDefaultData();
            }
        }

        /// <summary>
        /// Example: the states Empty, Sell, Locked, Locked give 3, which is the two open slots plus
        /// the first locked one. With no Locked slot, the full count is returned.
        /// </summary>
        private int GetSlotsSellAvailable()
        {
            // слоты последовательно открываются, поэтому достаточно найти индекс первого закрытого слота и добавить единицу
            for (var i = 0; i < data.slotsSell.Count; i++)
            {
                if (data.slotsSell[i].state == SportAgencySellSlot.State.Locked)
                    return Mathf.Min(i + 1, data.slotsSell.Count);
            }
            return data.slotsSell.Count;
        }

        /// <summary>
        /// Сброс свободных слотов продажи
        /// </summary>
        public void CleanUpSellSlots()
        {
            // Only slots reporting isFree are reset; any other slot keeps its state and sportsman.
            foreach (var slot in data.slotsSell)
            {
                if (slot.isFree)
                    slot.state = SportAgencySellSlot.State.Empty;
            }
        }

        /// <summary>
        /// Отправить спортсмена в пустой слот для продажи
        /// </summary>
        public bool SendSportsmanToSlot(SportsmanType type)
        {
            // Fills the first free slot for which a matching sportsman is found. Returns false
            // when no slot is free or LogicSportsmen finds no sportsman of the type in the sports
            // club that is idle or has completed an exercise.
            foreach (var slot in data.slotsSell)
            {
                if (slot.isFree)
                {
                    var sportsman = LogicSportsmen.GetSportsman(type, RoomType.SportClub,
                        PersonState.Idle, PersonState.ExerciseComplete);
                    if (sportsman != null)
                    {
                        // The id, type and name are copied into the slot. Sell_Click later reads
                        // the type from the slot rather than looking the sportsman up again.
                        slot.sportsmanId = sportsman.id;
                        slot.state = SportAgencySellSlot.State.Sell;
                        slot.sportsmanType = sportsman.sportsmanType;
                        slot.name = sportsman.name;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Кнопка продать в слоте спортсмена
        /// </summary>
        public void Sell_Click(int idx)
        {
            // The index is not range-checked here, unlike in the timeout handlers, so an index
            // outside the list throws from the list indexer.
            var slotData = data.slotsSell[idx];

            // sell sportsman
            slotData.Sell();
            presenter.DropSelection();

            // Removes one sportsman of the slot's type through LogicSportsmen; the slot's stored
            // id is not passed.
            LogicSportsmen.RemoveSportsmen(slotData.sportsmanType, 1, new SpendingInfo("SportAgency", slotData.sportsmanType.ToString()));

            // обновляем окно
            Coroutiner.DelayedInvoke(presenter.UpdateView, 0);
        }

        /// <summary>
        /// Кнопка открыть ещё слот продажи
        /// </summary>
        public void UnlockSell_Click(int idx)
        {
            // If SpendMoney reports failure, the slot stays locked and the view is not redrawn.
            if (PlayerProfile.SpendMoney(unlockSlotCost.ToItemPrice(), new SpendingInfo("SportAgency", "Unlock_Sell")))
            {
                var slot = data.slotsSell[idx];
                slot.Unlock();

                //обновляем окно
                presenter.UpdateView();
            }
        }

        /// <summary>
        /// размер выручки
        /// </summary>
        public int SportsmanPrice(SportsmanType type)
        {
            // The payout is the sportsman's table coins times 1.5, rounded up. For example, 15
            // coins gives 22.5, which rounds up to 23.
            return Mathf.CeilToInt(DataTables.instance.sportsmen[type].coins * 1.5f);
        }

        /// <summary>
        /// кнопка выполнить задание по продаже спортсмена
        /// </summary>
        public void SellClaim_Click(int idx)
        {
            // A claim pays SportsmanPrice coins for the slot's type, sends the SellSportsman
            // achievement event, and only then empties the slot.
            var slotData = data.slotsSell[idx];

            // coins reward
            var reward = SportsmanPrice(slotData.sportsmanType);
            Rewarder.GiveReward(new CurrencyReward(
                CurrencyExt.Of<Coins>(reward), new SpendingInfo("SportAgency", slotData.sportsmanType.ToString())));
            StaticEvent<Achievements.SellSportsman.Delegate>.Send();

            slotData.Empty();

            //обновляем окно
            presenter.UpdateView();
        }

        /// <summary>
        /// таймер закончился
        /// </summary>
        public void SellTimeOut(int idx)
        {
            // Indexes outside the sell list are logged and ignored. Clearing the timer also stops
            // OnPostLoad from fast-forwarding this slot.
            if (data.slotsSell.Count > idx)
            {
                var slotData = data.slotsSell[idx];
                slotData.timer = null;
                slotData.complete = true;

                //обновляем окно
                presenter.UpdateView();
            }
            else
                Debug.LogError("SellTimeOut : wrong idx");
        }

        /// <summary>
        /// таймер закончился
        /// </summary>
        public void BuyTimeOut(int idx)
        {
            if (data.slotsBuy.Count > idx)
            {
                var slot = data.slotsBuy[idx];
                // Clears the sold flag and rerolls this slot from the types the current level
                // allows, so the slot is offered again.
                slot.isSold = false;
                data.RandomizeBuySlot(idx, this.PersonManager.GenerateRandomName, GetAvailableToBuySportsmans());

                //обновляем окно
                presenter.UpdateView();
            }
            else
                Debug.LogError("BuyTimeOut : wrong idx");
        }

        /// <summary>
        /// кнопка купить спортсмена
        /// </summary>
        public void Buy_Click(int idx)
        {
            // There are three outcomes. If transfers are not accepted, the presenter shows a
            // message. If the player can afford the slot's cost, it is spent, the slot is marked
            // sold, and a sportsman is created with the slot's type, gender and name. Otherwise
            // the presenter is asked to sell the missing coins for bucks.
            var slotData = data.slotsBuy[idx];
            if (LogicSportsmen.acceptsTransfers) {
                if (PlayerProfile.CanSpend(slotData.cost.ToItemPrice(), false)) {
                    // SpendMoney can still report failure after CanSpend; in that case nothing
                    // changes.
                    if (PlayerProfile.SpendMoney(slotData.cost.ToItemPrice(), new SpendingInfo("SportAgency", slotData.type.ToString()))) {
                        slotData.isSold = true;
                        LogicSportsmen.CreateSportsman(slotData.type, slotData.gender, new SpendingInfo("SportAgency", "SportAgency"), slotData.name);
                        StaticEvent<Achievements.BuySportsman.Delegate>.Send();
                    }
                }
                else {
                    // The shortfall is the cost value minus the coins in the wallet. For example,
                    // a cost of 500 with 320 coins asks for 180.
                    var costToBuy = new EstateMoney() {
                            type  = EstateMoney.CostType.CoinsOnly,
                            value = slotData.cost.value - Wallet.GetAmountOf(CurrencyType.Coins)
                    };

                    // After the coins are bought, the callback runs Buy_Click again with the same
                    // index. That retry goes through the affordability check again.
                    presenter.BuyCoinsForBucks(costToBuy,
                        new SpendingInfo("SportAgency", slotData.type.ToString()),
                        () => Buy_Click(idx));
                }
            }
            else {
                this.presenter.CannotAddSportsmanMessage();
            }
        }

        /// <summary>
        /// Продажа из слота
        /// </summary>
        private void SellFromSlot(SportAgencySellSlot slot)
        {
            if (slot.state == SportAgencySellSlot.State.Sell)
            {
                slot.Empty();
                // coins reward
                Rewarder.GiveReward(new CurrencyReward(CurrencyExt.Of<Coins>(1000),
                    new SpendingInfo("SportAgency", "SportAgency")));
            }
            else
            {
                Debug.LogError("trying to sell from wrong slot state");
            }

            //обновление окна
            presenter.UpdateView();
        }

        /// <summary>
        /// обновить /ПОКУПКА/ слоты по таймеру или принудительно
        /// </summary>
        public void RefreshBuySlots()
        {
            // Delegates to the save model, passing the name generator and the sportsman types
            // allowed at the current level.
            data.RefreshBuySlots(this.PersonManager.GenerateRandomName, this.GetAvailableToBuySportsmans());
        }

        /// <summary>
        /// Stops any running loop before starting a new one, so only one TimerJob runs at a time.
        /// It is called from Deserialize, InitDefaultData, OnPostLoad and TimerJob itself.
        /// </summary>
        private void UpdateTimerCoroutine()
        {
            if (timerCoroutine != null)
            {
                Coroutiner.StopCoroutine(timerCoroutine);
                timerCoroutine = null;
            }

            timerCoroutine = TimerJob();
            Coroutiner.StartCoroutine(timerCoroutine);
        }

        private IEnumerator timerCoroutine = null;
        /// <summary>
        /// Checks the timer once per frame and skips the wait entirely when the timer is null or
        /// already finished. After the refresh, it hands over to a fresh loop, which reads
        /// timerBuySlots again from data.
        /// </summary>
        private IEnumerator TimerJob()
        {
            while (timerBuySlots != null && timerBuySlots.SecondsToFinish > 0)
            {
                yield return null;
            }

            // обновление слотов
            RefreshBuySlots();

            // новый таймер обновления
            UpdateTimerCoroutine();
        }
        #endregion


        #region Save
        /// <summary>
        /// загрузка данных
        /// </summary>
        public bool Deserialize(SportAgencySaveModel obj)
        {
            // Data is assigned even when the incoming model is null. The return value then reports
            // the load as unsuccessful.
            data = obj;

            // запускаем таймеры
            if (data != null)
                UpdateTimerCoroutine();
            // A null save starts no loop; it starts once default data is created.
            return data != null;
        }

        /// <summary>
        /// сохранение данных
        /// </summary>
        public SportAgencySaveModel Serialize()
        {
            // Returns the same instance this component keeps modifying.
            return data;
        }

        public void OnPreLoad()
        {
        }

        /// <summary>
        /// Every call ends with a brand-new model, discarding whatever data held before. That model
        /// is filled with generated names and the currently allowed types, and then the timer loop
        /// is started.
        /// </summary>
        public void InitDefaultData()
        {
            if (data == null)
            {
                data = new SportAgencySaveModel();
            }

            data = new SportAgencySaveModel();  
            data.InitDefaultItems(this.PersonManager.GenerateRandomName, this.GetAvailableToBuySportsmans());
            // запускаем таймеры
            UpdateTimerCoroutine();
        }

        public Dictionary<SportsmanType, SportsmanData> GetAvailableToBuySportsmans()
        {
            // A type becomes buyable when some exercise that trains into it requires a level no
            // higher than the player's. Sportsman_0 is always added, and a duplicate entry is
            // harmless because the list is only used with Contains. For example, at level 3 with
            // exercises requiring levels 1 and 5, only the first exercise's target type and
            // Sportsman_0 are returned.
            var availableSportmanTypes = DataTables.instance.sportExercises
                .Where(e => e.leverRequired <= this.PlayerProfile.level)
                .Select(e => e.trainTo)
                .Distinct()
                .ToList();

            availableSportmanTypes.Add(SportsmanType.Sportsman_0);

            return DataTables.instance.sportsmen
                .Where(p => availableSportmanTypes.Contains(p.Key))
                .ToDictionary(i => i.Key, i => i.Value);
            }

        public bool isClubInEditMode => EquipmentManager.isInEditMode;
        public bool isSportAgencyTutorialRunning => LogicTutorial.IsTutorialRunning<SportAgencyTutorialSequence>();

        /// <summary>
        /// Covers a successful load that carried no agency data while the feature is already
        /// usable, by creating defaults immediately.
        /// </summary>
        public void OnLoaded(bool success)
        {
            if (success)
            {
                if (CanUseMyFeature.CanUse)
                {
                    if (data == null)
                    {
                        Debug.LogError("LogicSportAgency : loaded with success, but data not inited. Going to init right now");
                        InitDefaultData();
                    }
                }
            }
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            if (CanUseMyFeature.CanUse)
            {
                if (data != null)
                {
                    // The offline time is applied to every running timer as float seconds. Sell
                    // slots whose timer was cleared are skipped.
                    float passedSec = (float)timePassedSinceSave.TotalSeconds;

                    // buy slots
                    if (timerBuySlots != null)
                        timerBuySlots.FastForward(passedSec);

                    // sell slots
                    foreach (var itemSell in data.slotsSell)
                    {
                        if (itemSell.timer != null)
                            itemSell.timer.FastForward(passedSec);
                    }

                    // cut buy slots
                    while(slotsBuy.Count > 4)
                    {
                        // Trims the buy slots from the end down to four. For example, six saved
                        // slots lose the last two.
                        slotsBuy.RemoveAt(slotsBuy.Count - 1);
                    }

                    // start timer loop
                    UpdateTimerCoroutine();
                }
                else
                {
                    Debug.LogError("LogicSportAgency.OnPostLoad : data is NULL, creating default");
                    InitDefaultData();
                }
            }
        }

        void IPersistent.OnLoadSkipped() { }
        #endregion

        #region Utils
        private void OnRoomSizeUpdated(Room room)
        {
            // Only a size change of the sports club room is forwarded to onRoomSizeUpdated
            // listeners.
            if (room.Type == Data.Room.RoomType.SportClub)
            {
                onRoomSizeUpdated?.Invoke(room);
            }
        }
        #endregion
    }
}
