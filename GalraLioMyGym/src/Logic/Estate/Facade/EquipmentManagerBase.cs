/*
 * Keeps the gym's equipment: each piece has a save record (EquipmentData in persistentData) and a
 * live Equipment instance in equipmentsAutoKey under the same id, and the two sets are kept in
 * step. Loading runs OnPreLoad (tear down), Deserialize (non-static records only), then OnLoaded
 * or OnLoadSkipped, which match static records against the presenter's scene list and spawn views,
 * and finally OnPostLoad. At runtime, equipment raises global static events, and the handlers here
 * forward them to the presenter by id. Most request methods are virtual and refuse or do nothing
 * here, so subclasses give the real behaviour. Upgrade and shop queries read DataTables alongside
 * the live or saved equipment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Collections;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager;
using Equipment = GalraLio.MyGym.Logic.Estate.Equipment;
using TimeSpan = System.TimeSpan;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    using Logic.Persons;
    using Person = Logic.Persons.Person;

    [UsedImplicitly]
    public abstract class EquipmentManagerBase :
        LogicComponent<IPresentationEquipmentManager, IEquipmentManager>,
        IEquipmentManager,
        ILogicEquipmentManager,
        IShopPurchaseProtocol<EstateShopItem>,
        IPersistent<EquipmentSaveModel>
    {
        /// <summary>
        /// Starting capacity of the auto-key dictionary; it only presizes storage and does not cap
        /// how much equipment there can be.
        /// </summary>
        protected static readonly int equipmentsInitialCapacity = 128;
        /// <summary>
        /// Live instances keyed by equipment id. The instance is created once in PreStart and only
        /// cleared after that, so the reference handed to EquipmentRegistry in Start stays valid
        /// across reloads.
        /// </summary>
        protected AutoKeyIntDictionary<Equipment> equipmentsAutoKey;
        /// <summary>
        /// The save model itself, not a copy, since Serialize returns this same object. Changes to
        /// an EquipmentData record here are therefore saved directly.
        /// </summary>
        protected EquipmentSaveModel persistentData;

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public EquipmentRegistry EquipmentRegistry { get; set; }

        /// <summary>
        /// The members below give the base behaviour: no selection, no edit mode, nothing to buy,
        /// no repair cost, and no cap on identical items (int.MaxValue). Subclasses override them.
        /// </summary>
        public virtual bool hasSelection => false;
        public virtual int selectedEquipmentId => EquipmentData.InvalidId;
        public virtual bool isInEditMode => false;
        public virtual int editingEquipmentId => EquipmentData.InvalidId;
        public virtual EstateShopItem ItemToBuy => null;
        public virtual Resource repairCost => default;
        public virtual int repairResourcesAvailable => 0;
        public virtual int maxSameEquipmentCount => int.MaxValue;
        public virtual EquipmentUseHPCosts[] useHPCosts => null;

        public virtual int initialHP => EquipmentData.equipmentDefaultInitialHP;

        public virtual int minHP => EquipmentData.equipmentDefaultMinHP;

        public virtual int maxHP => EquipmentData.equipmentDefaultMaxHP;

        public IDictionary<int, Equipment> Equipments => equipmentsAutoKey;

        public virtual bool canEditEquip { get; set; }

        protected ISkipSettings cachedAssemblySkipSettings;
        /// <summary>
        /// Built on first read from the equipment balance data and cached, so later changes to the
        /// balance tables do not reach an instance that has already been built.
        /// </summary>
        public ISkipSettings AssemblySkipSettings => cachedAssemblySkipSettings ?? (cachedAssemblySkipSettings =
            new BalanceDataSkipSettings(DataTables.instance
                .balanceData.Equipment.assemblySkipSettings));


        protected ISkipSettings cachedRepairSkipSettings;
        /// <summary>
        /// Same lazy pattern as AssemblySkipSettings, using the repair section of the balance data.
        /// </summary>
        public ISkipSettings RepairSkipSettings => cachedRepairSkipSettings ?? (cachedRepairSkipSettings =
            new BalanceDataSkipSettings(DataTables.instance
                .balanceData.Equipment.repairSkipSettings));

        public Priority LoadPriority => Priority.Simple;

        /// <summary>
        /// Creates the storage and subscribes every handler to its global static event. Each +=
        /// here has a matching -= in CleanUp; keep the two lists in step, because a static event
        /// keeps a handler alive after the component is gone.
        /// </summary>
        protected override void PreStart()
        {
            base.PreStart();

            // Must exist before any load callback, because Reinit, Deserialize and
            // InitStaticEquipment all write into this dictionary.
            equipmentsAutoKey = new AutoKeyIntDictionary<Equipment>(equipmentsInitialCapacity);
            canEditEquip = true;

            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event += OnEquipmentBirthEvent;
            StaticEvent<EquipmentDeathEvent.Delegate, int>.Event += OnEquipmentDeathEvent;
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += OnEquipmentSelectionEvent;
            StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Event += OnEquipmentReselectionEvent;
            StaticEvent<EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>.Event +=
                OnEquipmentStateChangedEvent;
            StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Event +=
                OnEquipmentStartPendingExerciseEvent;
            StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event += OnEquipmentStartExerciseEvent;
            StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Event += OnEquipmentSwitchExerciseEvent;
            StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Event += OnEquipmentEndExerciseEvent;
            StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Event += OnEquipmentEditModeEvent;
            StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>.Event += OnEquipmentAssemblyStartEvent;
            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event += OnEquipmentAssemblyCompleteEvent;
            StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event +=
                OnEquipmentAssemblyCompleteConfirmedEvent;
            StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Event += OnEquipmentRepairRequiredEvent;
            StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>.Event += OnEquipmentStartRepairEvent;
            StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>.Event += OnEquipmentEndRepairEvent;
            StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>.Event += OnEquipmentUnlockedEvent;
            StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Event += OnEquipmentUpgradedEvent;
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= OnEquipmentBirthEvent;
            StaticEvent<EquipmentDeathEvent.Delegate, int>.Event -= OnEquipmentDeathEvent;
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= OnEquipmentSelectionEvent;
            StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Event -= OnEquipmentReselectionEvent;
            StaticEvent<EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>.Event -=
                OnEquipmentStateChangedEvent;
            StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Event -=
                OnEquipmentStartPendingExerciseEvent;
            StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event -= OnEquipmentStartExerciseEvent;
            StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Event -= OnEquipmentSwitchExerciseEvent;
            StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Event -= OnEquipmentEndExerciseEvent;
            StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Event -= OnEquipmentEditModeEvent;
            StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>.Event -= OnEquipmentAssemblyStartEvent;
            StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event -= OnEquipmentAssemblyCompleteEvent;
            StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event -=
                OnEquipmentAssemblyCompleteConfirmedEvent;
            StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Event -= OnEquipmentRepairRequiredEvent;
            StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>.Event -= OnEquipmentStartRepairEvent;
            StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>.Event -= OnEquipmentEndRepairEvent;
            StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>.Event -= OnEquipmentUnlockedEvent;
            StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Event -= OnEquipmentUpgradedEvent;
        }
        
        protected override void Start()
        {
            base.Start();

            // Lowest nonzero unlock level over all upgrade tiers. A zero level is mapped to
            // int.MaxValue so it never wins. For example, tiers with levels 0, 5 and 8 give 5. If
            // every tier has level 0, the result is int.MaxValue and GetEquipmentUpgradeInfo
            // always reports FeatureUnavailable.
            minimumUpgradeAvailabilityLevel = DataTables.instance
                .equipmentUpgrades.Min(x => x.Value.unlockLevel > 0 ? x.Value.unlockLevel : int.MaxValue);

            // Gives the registry the live dictionary itself, not a snapshot, so it sees later adds
            // and clears.
            EquipmentRegistry.EquipmentList = Equipments;
        }

        /// <summary>
        /// Creates a new non-static piece of equipment in the club room with the default initial
        /// HP. It returns the new id, or EquipmentData.InvalidId if the estate type is unknown; in
        /// that case nothing is added.
        /// </summary>
        public int CreateEquipment(int equipmentType, EquipmentPlacement placement)
        {
            if (!DataTables.instance.estateTypes.TryGetValue(equipmentType, out EstateType estateType))
            {
                Debug.LogErrorFormat("Unknown Estate type {0}.", equipmentType);
                return EquipmentData.InvalidId;
            }

            // ProposeKey only suggests a free id; the key is taken when the instance is added
            // under it a few lines below.
            var id = equipmentsAutoKey.ProposeKey();
            var data = new EquipmentData(id, estateType, RoomType.Club, initialHP);
            // The save record is added before the instance, so both stores hold the same id once
            // the method returns.
            persistentData.Equipments.Add(data);

            var equipment = Binder.GetInstance<Equipment>();
            equipment.Init(data, 0);
            equipment.SetPlacement(placement);
            equipmentsAutoKey.Add(id, equipment);

            // Called only after the instance is registered, so anything it triggers can already
            // find this equipment by id.
            equipment.OnPostCreate();

            // Saves on the same frame, so a purchase or placement is written out at once.
            SaveRequested.Dispatch(SaveType.OnThisFrame);

            return id;
        }

        public virtual bool SelectEquipmentRequest(int id) => false;
        public virtual bool IsEditableEquipment(int id) => false;
        public virtual bool EditEquipmentRequest(int id) => false;

        public virtual void ConfirmAssemblyCompleteRequest(int id)
        {
        }

        public virtual bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx) => false;
        public virtual bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx, ExerciseInitiator initiator) => false;
        public virtual void SellEditedEquipment() { }

        public virtual void UnlockEquipmentRequest(int id)
        {
        }

        public virtual ICurrency GetSellPrice(int equipmentId) => null;

        public virtual bool StartRepairEquipmentRequest(int id) => false;

        public virtual void SetEquipmentSelectionMode(bool allowSelection) { }

        /// <summary> Find static equipment by its `staticEquipmentID` </summary>
        /// <returns> Found equipment instance id </returns>
        /// <returns> EquipmentData.InvalidId else </returns>
        public int FindStaticEquipmentInRoom(StaticEquipmentID staticEquipmentID)
        {
            var equipment = equipmentsAutoKey.Values.FirstOrDefault(eq => eq.staticEquipmentId == staticEquipmentID);
            return equipment?.id ?? EquipmentData.InvalidId;
        }

        /// <summary> Find static equipment by room and estate type ids </summary>
        /// <returns> static equipment id if found </returns>
        /// <returns> null else </returns>
        public StaticEquipmentID? FindAvailableLockedStaticEquipment(RoomType roomName, int estateTypeID)
        {
            var equipment = equipmentsAutoKey.Values.FirstOrDefault(eq =>
                eq.isStatic && eq.isLocked && eq.roomName == roomName && eq.estateType.id == estateTypeID);
            return equipment?.staticEquipmentId;
        }

        public virtual bool UpgradeEquipment(int id, bool canSpendFitBucks) => false;

        /// <summary>
        /// Decides, in order: player below the lowest unlock level gives FeatureUnavailable;
        /// unknown id gives EquipmentLocked; no next tier gives EquipmentFull; player at or above
        /// the next tier's level gives EquipmentAvailable. Otherwise it returns FeatureAvailable
        /// for equipment that was never upgraded and EquipmentLocked for the rest. For example,
        /// with next tier level 12 and player level 10, level-0 equipment reports FeatureAvailable
        /// and level-1 equipment reports EquipmentLocked.
        /// </summary>
        public UpgradeAvailabilityState GetEquipmentUpgradeInfo(int id, out EquipmentUpgradeInfo currentUpgradeInfo,
            out EquipmentUpgradeInfo nextUpgradeInfo)
        {
            // Both out values are null on every early return, so callers must check them before
            // use.
            currentUpgradeInfo = nextUpgradeInfo = null;

            if (PlayerProfile.level < minimumUpgradeAvailabilityLevel)
                return UpgradeAvailabilityState.FeatureUnavailable;
            
            if (!equipmentsAutoKey.TryGetValue(id, out var equipment))
                return UpgradeAvailabilityState.EquipmentLocked;

            var equipmentType = equipment.estateType;
            // Tiers are keyed by estate type and upgrade level. A missing current tier (such as
            // level 0 with no entry) just leaves currentUpgradeInfo null.
            DataTables.instance.equipmentUpgrades.TryGetValue(
                new EquipmentUpgradeInfo.Key(equipmentType.id, equipment.upgradeLevel), out currentUpgradeInfo);
            DataTables.instance.equipmentUpgrades.TryGetValue(
                new EquipmentUpgradeInfo.Key(equipmentType.id, equipment.upgradeLevel + 1), out nextUpgradeInfo);

            if (nextUpgradeInfo != null)
            {
                if (PlayerProfile.level >= nextUpgradeInfo.unlockLevel)
                {
                    return UpgradeAvailabilityState.EquipmentAvailable;
                }
                    
                return equipment.upgradeLevel == 0 ? UpgradeAvailabilityState.FeatureAvailable : UpgradeAvailabilityState.EquipmentLocked;
            }

            return UpgradeAvailabilityState.EquipmentFull;
        }

        public virtual Task<bool> AskForHelpRequest(int equipmentId) => Task.FromResult(false);

        public virtual Task<bool> ProvideHelp(string friendId, int equipmentId) => Task.FromResult(false);

        /// <summary>
        /// Messages for an id that is not present are ignored.
        /// </summary>
        public virtual void OnEquipmentFixedByFriend(EquipmentFixedMessage fixedMessage)
        {
            if (equipmentsAutoKey.TryGetValue(fixedMessage.EquipmentId, out var equipment))
            {
                equipment.OnFixedByFriend(fixedMessage);
            }
        }

        public virtual void ConfirmEquipmentFixing(int actorId)
        {
        }

        public virtual bool IsSelected(int equipmentActorId) => false;

        #region IPersistent<EquipmentSaveModel> implementation

        /// <summary>
        /// Creates an empty model only when none is set, so it never overwrites data that
        /// Deserialize already provided.
        /// </summary>
        void IPersistent.InitDefaultData()
        {
            if (persistentData == null)
            {
                persistentData = new EquipmentSaveModel {Equipments = new List<EquipmentData>()};
            }
        }

        /// <summary>
        /// Adopts the loaded model and builds instances only for non-static records. Static records
        /// stay in the model without instances until InitStaticEquipment checks them against the
        /// scene.
        /// </summary>
        bool IPersistent<EquipmentSaveModel>.Deserialize(EquipmentSaveModel obj)
        {
            persistentData = obj;
            foreach (var data in persistentData.Equipments)
            {
                if (!data.isStatic)
                {
                    var equipment = Binder.GetInstance<Equipment>();
                    equipment.Init(data, 0);
                    equipmentsAutoKey.Add(data.id, equipment);
                }
            }

            return true;
        }

        EquipmentSaveModel IPersistent<EquipmentSaveModel>.Serialize() => persistentData;

        /// <summary>
        /// Runs before Deserialize: it removes current instances and clears the old model, so the
        /// load starts from nothing.
        /// </summary>
        void IPersistent.OnPreLoad()
        {
            Reinit();
        }

        /// <summary>
        /// On failure it clears whatever a partial Deserialize left behind and cleans the remaining
        /// records. Static equipment and spawning run in both cases, so the scene's static pieces
        /// always get instances.
        /// </summary>
        void IPersistent.OnLoaded(bool success)
        {
            if (success)
            {
            }
            else
            {
                equipmentsAutoKey.Clear();
                Reinit();
                PostLoadCleanup();
            }

            InitStaticEquipment();
            SpawnEquipment();
        }

        /// <summary>
        /// Cleans the records again before each instance applies the offline time. The cleanup
        /// reads PersonManager.persons, so it only reflects character state that has been loaded by
        /// then.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            PostLoadCleanup();

            foreach (var eq in equipmentsAutoKey.Values)
            {
                eq.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            }
        }

        /// <summary>
        /// When loading is skipped, the model from InitDefaultData (or an earlier load) is used as
        /// it is, without Reinit or cleanup.
        /// </summary>
        void IPersistent.OnLoadSkipped()
        {
            InitStaticEquipment();
            SpawnEquipment();
        }

        #endregion
        #region Equipment placement and logic helper methods
        
        /// <summary>
        /// Each default argument turns its filter off: a negative type id, a null subtype,
        /// RoomType.Invalid, a null static id, and an empty or null state list. The static-id
        /// filter applies only to static equipment, so non-static items always pass it.
        /// </summary>
        public int GetEquipmentsCount(int estateTypeID = -1,
            EstateType.Subtype? equipmentType = null,
            RoomType roomName = RoomType.Invalid,
            StaticEquipmentID? staticEquipmentID = null,
            params EquipmentState[] states)
        {
            int count = 0;

            foreach (var eq in equipmentsAutoKey.Values)
            {
                var isRightState = states == null || states.Length == 0 || states.Contains(eq.state);
                var isRightStaticID = !eq.isStatic || !staticEquipmentID.HasValue || eq.staticEquipmentId == staticEquipmentID.Value;
                var isRightEstateType = estateTypeID < 0 || estateTypeID == eq.estateType.id;
                var isRightRoomName = roomName == RoomType.Invalid || roomName == eq.roomName;
                var isEqType = !equipmentType.HasValue || equipmentType.Value == eq.estateType.itemType;
                
                if (isRightEstateType && isEqType && isRightStaticID && isRightRoomName && isRightState)
                    count++;
            }

            return count;
        }
        
        /// <summary>
        /// Returns null, not a sentinel, for an unknown id.
        /// </summary>
        public virtual Equipment FindEquipmentById(int id)
        {
            if (equipmentsAutoKey.TryGetValue(id, out var equipment))
            {
                return equipment;
            }

            return null;
        }
        
        /// <summary> Search equipments by criteria </summary>
        public Equipment FindEquipment(int estateTypeID = -1,
            EstateType.Subtype? equipmentType = null,
            RoomType roomName = RoomType.Invalid,
            StaticEquipmentID? staticEquipmentID = null,
            params EquipmentState[] states)
        {
            foreach (var eq in equipmentsAutoKey.Values)
            {
                var isRightState = states == null || states.Length == 0 || states.Contains(eq.state);
                var isRightStaticID = !eq.isStatic || !staticEquipmentID.HasValue || eq.staticEquipmentId == staticEquipmentID.Value;
                var isRightEstateType = estateTypeID < 0 || estateTypeID == eq.estateType.id;
                var isRightRoomName = roomName == RoomType.Invalid || roomName == eq.roomName;
                var isEqType = !equipmentType.HasValue || equipmentType.Value == eq.estateType.itemType;
                
                if (isRightEstateType && isEqType && isRightStaticID && isRightRoomName && isRightState)
                    return eq;
            }

            return null;
        }

        /// <summary>
        /// Set in Start; until then it is 0, so the level check in GetEquipmentUpgradeInfo never
        /// blocks.
        /// </summary>
        protected int minimumUpgradeAvailabilityLevel = 0;

        #endregion
        #region Shop

        /// <summary>
        /// Counts saved records, static ones included, not live instances. Under C# overload rules,
        /// a call with a single int binds to this overload rather than the filtered one, whose
        /// remaining parameters would otherwise take their defaults.
        /// </summary>
        public int GetEquipmentsCount (int equipmentType)
        {
            int result = 0;

            foreach (var eq in persistentData.Equipments)
            {
                if (eq.estateType.id == equipmentType)
                    result++;
            }

            return result;
        }

        /// <summary>
        /// True only when the next unit has a defined requirement and the club room has at least
        /// that many cells. For example, needing 20 cells in a 24-cell room gives true, while a
        /// requirement of -1 (no more units allowed) gives false.
        /// </summary>
        public bool IsCanBuyThis (int equipmentType)
        {
            EstateType estateType = DataTables.instance.estateTypes[equipmentType];
            if (estateType == null)
                return false;

            int roomSize = RoomManager.Get <ClubRoom> ().SizeInCells;
            int sizeNeeded = SquareNeedForThis (equipmentType);
            if (sizeNeeded > -1 && roomSize >= sizeNeeded)
                return true;

            return false;
        }

        //Each typeDataId in game template has "countForGym" var - count X,X,U,U,U or so. This var return this count
        public int SquareNeedForThis (int equipmentType)
        {
            // Uses the owned count as the index into countForGymSize. Owning none needs 0 cells.
            // With countForGymSize {20, 30}, owning 1 needs 20, owning 2 needs 30, and owning 3
            // returns -1 because the list has run out.
            EstateType estateType = DataTables.instance.estateTypes[equipmentType];
            if (estateType != null)
            {
                //Количество оборудования, которое есть
                int has = GetEquipmentsCount (equipmentType);
                if (has <= 0)
                    return 0;

                if (has - 1 >= estateType.countForGymSize.Length)
                    return -1;

                //Какое нужно, чтобы купить следующую штуку
                return estateType.countForGymSize[has - 1];
            }

            return -1;
        }

        public virtual bool InitPreview(EstateShopItem item, Action<bool> onFinishedPreview) => false;
        public virtual bool ConfirmPurchase() => false;
        public virtual void CancelPurchase() { }
        public virtual void RestoreOwnedItem(EstateShopItem item) { }

        #endregion
        #region Private methods

        /// <summary>
        /// Sends a death event for each non-static instance, so the presenter destroys its view
        /// through OnEquipmentDeathEvent, and then empties both stores. The null checks cover a
        /// call made before any model exists.
        /// </summary>
        protected virtual void Reinit()
        {
            foreach (var e in equipmentsAutoKey)
            {
                if (!e.Value.isStatic)
                    StaticEvent<EquipmentDeathEvent.Delegate, int>.Send(e.Key);
            }

            persistentData?.Equipments?.Clear();
            equipmentsAutoKey.Clear();
        }

        private void Reset()
        {
            SelectEquipmentRequest(EquipmentData.InvalidId);
        }
        
        /// <summary>
        /// Repairs saved records whose occupancy no longer matches the loaded characters, changing
        /// them in place in the save model.
        /// </summary>
        private void PostLoadCleanup()
        {
            foreach (var equipmentData in persistentData.Equipments)
            {
                if (equipmentData.occupantCharacterId != PersonData.InvalidId)
                {
                    // Clears the occupant if that character is missing, or is not in Workout on
                    // this exact equipment. A Working state is then reset to Idle, so the
                    // equipment is not left busy with nobody on it.
                    if (!PersonManager.persons.TryGetValue(equipmentData.occupantCharacterId, out Person occupantCharacter) ||
                        (occupantCharacter.state != PersonState.Workout || occupantCharacter.workoutEquipmentId != equipmentData.id))
                    {
                        Debug.LogWarning(
                            "Cleaning up wrong (not found) occupant character id on equipment.");
                        equipmentData.occupantCharacterId = PersonData.InvalidId;
                        if (equipmentData.state == EquipmentState.Working)
                            equipmentData.state = EquipmentState.Idle;
                    }
                }

                // A WorkPending record with no character in WorkoutPending bound to it would never
                // be started, so it goes back to Idle with no occupant.
                if (equipmentData.state == EquipmentState.WorkPending)
                {
                    if (PersonManager.persons.Values.Count(x =>
                            x.workoutEquipmentId == equipmentData.id && x.state == PersonState.WorkoutPending) == 0)
                    {
                        Debug.LogWarning(
                            "Cleaning up wrong equipment state (WorkPending) on equipment because corresponding character not found.");
                        equipmentData.state = EquipmentState.Idle;
                        equipmentData.occupantCharacterId = PersonData.InvalidId;
                    }
                }
            }
        }

        /// <summary>
        /// Matches saved static records against the static equipment the presenter reports for the
        /// scene. Records that match are given instances, stale ones are converted or dropped, and
        /// scene entries with no record get a new record.
        /// </summary>
        private void InitStaticEquipment()
        {
            var staticEquipments = presenter.GetStaticEquipmentList();

            // Iterates over a copy because RemoveAll below changes the list during the loop.
            foreach (var equipmentData in persistentData.Equipments.ToList())
            {
                if (equipmentData.isStatic)
                {
                    if (staticEquipments.Any(eq => eq.Key == equipmentData.staticEquipmentId))
                    {
                        var staticEquipment = staticEquipments.First(eq => eq.Key == equipmentData.staticEquipmentId);
                        // If the estate type in the scene no longer matches the saved record, the
                        // record is dropped and this slot gets no instance from the save. The
                        // final loop then finds no static record for that id and creates a new
                        // one.
                        if (staticEquipment.Value.estateType == equipmentData.estateType.id)
                        {
                            // Non-editable static equipment always takes the scene's placement, so
                            // a placement saved earlier cannot move it.
                            if (!staticEquipment.Value.isEditable)
                            {
                                equipmentData.placement = staticEquipment.Value.placement;
                            }

                            Equipment equipment = Binder.GetInstance<Equipment>();
                            equipment.Init(equipmentData, staticEquipment.Value.showAtLevel);
                            equipmentsAutoKey.Add(equipmentData.id, equipment);
                        }
                        else
                        {
                            persistentData.Equipments.RemoveAll(eq => eq.id == equipmentData.id);
                        }
                    }
                    else
                    {
                        // A record whose scene entry has gone is kept only if its type allows it.
                        // Its static name is cleared, and it is initialised with show level 0 like
                        // a normal piece of equipment.
                        if (equipmentData.estateType.keepIfWasStatic)
                        {
                            equipmentData.staticEquipmentName = null;
                            Equipment equipment = Binder.GetInstance<Equipment>();
                            equipment.Init(equipmentData, 0);
                            equipmentsAutoKey.Add(equipmentData.id, equipment);
                        }
                        else
                        {
                            persistentData.Equipments.RemoveAll(eq => eq.id == equipmentData.id);
                        }
                    }
                }
                
            }
            
            // Adds a record and instance for each scene entry that has no static record yet.
            // Entries with an unknown estate type are skipped without a log.
            foreach (var se in staticEquipments)
            {
                if (!persistentData.Equipments.Any(eq => eq.isStatic && eq.staticEquipmentId == se.Key))
                {
                    if (DataTables.instance.estateTypes.TryGetValue(se.Value.estateType, out EstateType estateType))
                    {
                        var id = equipmentsAutoKey.ProposeKey();
                        var data = new EquipmentData(id, estateType, se.Key, se.Value);
                        persistentData.Equipments.Add(data);
                        Equipment equipment = Binder.GetInstance<Equipment>();
                        equipment.Init(data, se.Value.showAtLevel);
                        equipmentsAutoKey.Add(id, equipment);
                    }
                }
            }
        }

        /// <summary>
        /// Static equipment is bound to its existing scene object through the presenter. Non-static
        /// equipment is announced with a birth event marked as restored, which
        /// OnEquipmentBirthEvent turns into a create request for the presenter.
        /// </summary>
        private void SpawnEquipment()
        {
            foreach (Equipment equipment in equipmentsAutoKey.Values)
            {
                if (equipment.isStatic)
                {
                    presenter?.BindStaticEquipmentRequest(equipment.id, equipment.staticEquipmentId, equipment);
                }
                else
                {
                    StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Send(equipment, true);
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The restored flag is not used here, so new and restored equipment are handled the same
        /// way.
        /// </summary>
        private void OnEquipmentBirthEvent(Equipment equipment, bool restored)
        {
            presenter.CreateEquipmentRequest(equipment.id, equipment);
        }

        private void OnEquipmentDeathEvent(int id)
        {
            presenter.DestroyEquipmentRequest(id);
        }

        /// <summary>
        /// These handlers cast the presenter to a concrete type. If the presenter is a different
        /// type, the event is dropped without notice.
        /// </summary>
        private void OnEquipmentSelectionEvent(Equipment equipment, bool selected)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnSetSelectionEvent(equipment.id, selected);
        }

        private void OnEquipmentReselectionEvent(Equipment equipment)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnReselectEvent(equipment.id);
        }

        private void OnEquipmentStateChangedEvent(Equipment equipment, EquipmentState oldState, EquipmentState newState)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnEquipmentStateChangedEvent(equipment.id, oldState, newState);
        }

        /// <summary>
        /// Leaves edit mode when the equipment being edited starts to be used, so it cannot be
        /// moved while a character is heading to it.
        /// </summary>
        private void OnEquipmentStartPendingExerciseEvent(Equipment equipment)
        {
            if (equipment.id == editingEquipmentId)
            {
                EditEquipmentRequest(EquipmentData.InvalidId);
            }
        }

        /// <summary>
        /// Leaves edit mode before the presenter starts the animation.
        /// </summary>
        private void OnEquipmentStartExerciseEvent(Equipment equipment, int exerciseAnimation, float speed)
        {
            if (equipment.id == editingEquipmentId)
            {
                EditEquipmentRequest(EquipmentData.InvalidId);
            }

            presenter.EquipmentStartExerciseRequest(equipment.id, exerciseAnimation, speed);
        }
        
        private void OnEquipmentSwitchExerciseEvent(Equipment equipment, int exerciseAnimation, float speed)
        {
            presenter.EquipmentSwitchExerciseRequest(equipment.id, exerciseAnimation, speed);
        }

        /// <summary>
        /// Stops the view first, then records the finished exercise in the registry.
        /// </summary>
        private void OnEquipmentEndExerciseEvent(Equipment equipment)
        {
            presenter.EquipmentEndExerciseRequest(equipment.id);
            EquipmentRegistry.ExerciseCompleted(equipment);
        }

        /// <summary>
        /// Equipment can be null here, for example when edit mode ends; the presenter then receives
        /// -1.
        /// </summary>
        private void OnEquipmentEditModeEvent(Equipment equipment, bool canSellOrStore)
        {
            (presenter as PresentationEquipmentManagerGame)?.OnSetEditModeEvent(equipment?.id ?? -1, canSellOrStore);
        }

        private void OnEquipmentAssemblyStartEvent(Equipment equipment)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnEquipmentAssemblyStartEvent(equipment.id);
        }

        private void OnEquipmentAssemblyCompleteEvent(Equipment equipment, bool skipped)
        {
            (presenter as PresentationEquipmentManagerGame)?.OnEquipmentAssemblyCompleteEvent(equipment.id, skipped);
        }

        /// <summary>
        /// The registry learns about the placement only after assembly is confirmed, not when
        /// assembly completes.
        /// </summary>
        private void OnEquipmentAssemblyCompleteConfirmedEvent(Equipment equipment)
        {
            (presenter as PresentationEquipmentManagerGame)?.OnEquipmentAssemblyCompleteConfirmedEvent(equipment.id);
            EquipmentRegistry.EquipmentPlaced(equipment);
        }

        private void OnEquipmentRepairRequiredEvent(Equipment equipment)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnEquipmentRepairRequiredEvent(equipment.id);
        }

        private void OnEquipmentStartRepairEvent(Equipment equipment)
        {
            (presenter as PresentationEquipmentManagerGame)?.OnEquipmentStartRepairEvent(equipment.id);
        }

        private void OnEquipmentEndRepairEvent(Equipment equipment)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnEquipmentEndRepairEvent(equipment.id);
        }

        /// <summary>
        /// Despite its name, this handler reacts to the start of unlocking and forwards that start
        /// to the presenter.
        /// </summary>
        private void OnEquipmentUnlockedEvent(Equipment equipment)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnEquipmentStartUnlockingEvent(equipment.id);
        }

        private void OnEquipmentUpgradedEvent(Equipment equipment, int upgradeLevel)
        {
            (presenter as PresentationEquipmentManagerBase)?.OnEquipmentUpgradedEvent(equipment.id, upgradeLevel);
        }

        #endregion
    }
}
