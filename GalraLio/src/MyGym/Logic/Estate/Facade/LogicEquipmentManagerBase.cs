/*
 * Keeps the player's gym equipment in two parallel stores: persisted EquipmentData records in
 * persistentData.equipmentData and live Equipment wrappers in equipments, both keyed by the same
 * id. It creates, counts and finds equipment, and reports upgrade availability from the upgrade
 * table and the player's level. Loading runs in this order: OnPreLoad, then Deserialize (builds
 * non-static wrappers), then OnLoaded (merges the presenter's static equipment list and spawns
 * everything), then OnPostLoad (repairs stale occupant and state data). Static equipment events
 * are turned into this class's id-based events or presenter requests. Most request members are
 * virtual defaults that return false, null or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Collections;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
	/// <summary>
	/// The virtual members below return neutral defaults: false, InvalidId, null, 0 or
	/// int.MaxValue. A derived manager overrides only the features it supports.
	/// </summary>
	public abstract class LogicEquipmentManagerBase : LogicComponent<IPresentationEquipmentManager, ILogicEquipmentManager>, ILogicEquipmentManager, IEquipmentManager, IShopPurchaseProtocol<EstateShopItem>, IPersistent
	{
		#region ILogic implementation

		/// <summary>
		/// These events are raised only from the static-event handlers at the end of the class,
		/// always with the equipment id rather than the Equipment object.
		/// </summary>
		public event SetSelectionEvent SetSelectionEvent;
		public event ReselectEvent ReselectEvent;
		public event SetEditModeEvent SetEditModeEvent;

		#endregion

		/// <summary>
		/// Each of these is raised by the matching On...Event handler below, which forwards the
		/// equipment id and any extra arguments.
		/// </summary>
		public event EquipmentStateChangedEvent EquipmentStateChangedEvent;
		public event EquipmentAssemblyStartEvent EquipmentAssemblyStartEvent;
		public event EquipmentAssemblyCompleteEvent EquipmentAssemblyCompleteEvent;
		public event EquipmentAssemblyCompleteConfirmedEvent EquipmentAssemblyCompleteConfirmedEvent;
		public event EquipmentStartPendingExerciseEvent EquipmentStartPendingExerciseEvent;
		public event EquipmentSwitchPendingExerciseEvent EquipmentSwitchPendingExerciseEvent;
		public event EquipmentCancelPendingExerciseEvent EquipmentCancelPendingExerciseEvent;
		public event EquipmentRepairRequiredEvent EquipmentRepairRequiredEvent;
		public event EquipmentStartRepairEvent EquipmentStartRepairEvent;
		public event EquipmentEndRepairEvent EquipmentEndRepairEvent;
		public event EquipmentStartUnlockingEvent EquipmentStartUnlockingEvent;
		public event EquipmentUpgradedEvent EquipmentUpgradedEvent;

		/// <summary>
		/// Creates every Equipment wrapper through injection, in CreateEquipment, Deserialize and
		/// InitStaticEquipment.
		/// </summary>
		[Inject]
		public strange.extensions.injector.api.IInjectionBinder Binder{ set; get; }

		/// <summary>
		/// These explicit implementations expose the live dictionary and this object itself, so
		/// callers through IEquipmentManager share this manager's state rather than a copy.
		/// </summary>
		IGameCore IEquipmentManager.gameCore { get { return gameCore; } }
		IShopPurchaseProtocol<EstateShopItem> IEquipmentManager.purchaseProtocol { get { return this; } }
		IDictionary<int, Equipment> IEquipmentManager.equipment { get { return equipments; } }

		public virtual bool hasSelection { get { return false; } }
		public virtual int selectedEquipmentId { get { return EquipmentData.InvalidId; } }
		public virtual bool isInEditMode { get { return false; } }
		public virtual int editingEquipmentId { get { return EquipmentData.InvalidId; } }
		public virtual EstateShopItem itemToBuy { get { return null; } }
		public virtual Cost repairCost { get { return null; } }
		public virtual int repairResourcesAvailable { get { return 0; } }
		/// <summary>
		/// int.MaxValue means there is no cap on identical equipment unless a subclass sets one.
		/// </summary>
		public virtual int maxSameEquipmentCount { get { return int.MaxValue; } }
		public virtual EquipmentUseHPCosts[] useHPCosts { get { return null; } }
		public virtual int initialHP { get { return EquipmentData.equipmentDefaultInitialHP; } }
		public virtual int minHP { get { return EquipmentData.equipmentDefaultMinHP; } }
		public virtual int maxHP { get { return EquipmentData.equipmentDefaultMaxHP; } }
		/// <summary>
		/// PreStart sets this to true.
		/// </summary>
		public virtual bool canEditEquip { get; set; }

		/// <summary>
		/// These name the saved property and the object type that Deserialize accepts.
		/// </summary>
		string IPersistent.propertyName { get { return "Equipment"; } }
		Type IPersistent.propertyType { get { return typeof(EquipmentPersistentData); } }
		public Logic.Serialization.Priority LoadPriority { get { return Logic.Serialization.Priority.Simple; } }

		/// <summary>
		/// Initial capacities only; the collections grow past them.
		/// </summary>
		protected static readonly int equipmentsInitialCapacity = 128;
		protected static readonly int equipmentsInAssemblyOrRepairInitialCapacity = 16;

		/// <summary>
		/// Live wrappers keyed by equipment id. ProposeKey supplies new ids, and every entry should
		/// have a matching record in persistentData.equipmentData.
		/// </summary>
		protected AutoKeyIntDictionary<Equipment> equipments;
		/// <summary>
		/// Lowest positive unlock level in the upgrade table, computed in Start. Below it,
		/// GetEquipmentUpgradeInfo reports FeatureUnavailable.
		/// </summary>
		protected int minimumUpgradeAvailabilityLevel;
		protected EquipmentPersistentData persistentData;

		/// <summary>
		/// Adds new equipment to the Club room. An unknown type is logged and returns InvalidId
		/// with nothing added. Otherwise the data record is stored, a wrapper is initialised with
		/// showAtLevel 0, placed and registered under the same id, and a same-frame save is
		/// scheduled.
		/// </summary>
		public int CreateEquipment(int equipmentType, EquipmentPlacement placement)
		{
			bool estateExists = DataTables.instance.estateTypes.TryGetValue(equipmentType, out EstateType type);
			if (!estateExists)
			{
				Debug.LogErrorFormat("Unknown Estate type {0}.", equipmentType);
				return EquipmentData.InvalidId;
			}

			// The proposed key is used both for the record and for the dictionary Add below, so
			// the two stores share the id.
			int id = equipments.ProposeKey();
			EquipmentData data = new EquipmentData(id, type, gameCore.roomManager.GetRoomNameOfType(RoomType.Club), initialHP);
			persistentData.equipmentData.Add(data);

			Equipment equipment = Binder.GetInstance<Equipment>();
			equipment.Init(data, 0);
			equipment.SetPlacement(placement);
			equipments.Add(id, equipment);
			// OnPostCreate runs only after the wrapper is registered under its id.
			equipment.OnPostCreate();

			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

			return id;
		}

		public virtual bool SelectEquipmentRequest(int id)
		{
			return false;
		}

		public virtual bool IsEditableEquipment(int id) { return false; }
		public virtual bool EditEquipmentRequest(int id) { return false; }
		public virtual void SkipAssemblyRequest(int id) { }
		public virtual void ConfirmAssemblyCompleteRequest(int id) { }

		public virtual bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx) { return false; }
		public virtual bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx, ExerciseInitiator initiator) { return false; }
		public virtual void SellEditedEquipment() { }
		public virtual void UnlockEquipmentRequest(int id) { }

		public virtual Cost GetSellPrice(int equipmentId) { return null; }

		public virtual bool RepairEquipmentRequest(int id) { return false; }
		public virtual void SkipRepairEquipmentRequest(int id) { }

		public virtual void SetEquipmentSelectionMode(bool allowSelection) { }

		/// <summary>
		/// Searches all equipment, not only one room, and returns the first wrapper whose static id
		/// matches, or InvalidId if none does.
		/// </summary>
		public int FindStaticEquipmentInRoom(StaticEquipmentID staticEquipmentID)
		{
			Equipment eq = equipments.Values.FirstOrDefault(x => x.staticEquipmentId == staticEquipmentID);
			return eq == null ? EquipmentData.InvalidId : eq.id;
		}

		/// <summary>
		/// Returns the static id of the first static, still-locked equipment of this type in the
		/// named room, or null when no such equipment exists.
		/// </summary>
		public StaticEquipmentID? FindAvailableLockedStaticEquipment(string roomName, int estateTypeID)
		{
			var eq = equipments.Values.FirstOrDefault(x => x.isStatic && x.isLocked && x.roomName == roomName && x.estateType.id == estateTypeID);
			return eq != null ? eq.staticEquipmentId : (StaticEquipmentID?)null;
		}

		public virtual bool UpgradeEquipment(int id, bool canSpendFitBucks)
		{
			return false;
		}

		/// <summary>
		/// Checks are made in a fixed order. First, a player below minimumUpgradeAvailabilityLevel
		/// gets FeatureUnavailable. Second, an unknown id gets EquipmentLocked. Third, no row for
		/// the next level gets EquipmentFull. Last, the next row's unlock level decides the result.
		/// Example: with the player at level 5 and the next row unlocking at 8, upgradeLevel 0
		/// gives FeatureAvailable and upgradeLevel 2 gives EquipmentLocked. If the player reaches
		/// 8, the result is EquipmentAvailable.
		/// </summary>
		public UpgradeAvailabilityState GetEquipmentUpgradeInfo(int id, out EquipmentUpgradeInfo currentUpgradeInfo, out EquipmentUpgradeInfo nextUpgradeInfo)
		{
			// Both out values must be assigned before the early returns, so callers get null on
			// any early exit.
			currentUpgradeInfo = nextUpgradeInfo = null;
			if (gameCore.playerProfile.level < minimumUpgradeAvailabilityLevel)
			{
				return UpgradeAvailabilityState.FeatureUnavailable;
			}

			Equipment eq;
			if (!equipments.TryGetValue(id, out eq))
			{
				return UpgradeAvailabilityState.EquipmentLocked;
			}

			EstateType estateType = eq.estateType;
			// The current and next level rows are looked up by (type id, level). Either stays null
			// when the table has no such row.
			DataTables.instance.equipmentUpgrades.TryGetValue(new EquipmentUpgradeInfo.Key(estateType.id, eq.upgradeLevel), out currentUpgradeInfo);
			DataTables.instance.equipmentUpgrades.TryGetValue(new EquipmentUpgradeInfo.Key(estateType.id, eq.upgradeLevel + 1), out nextUpgradeInfo);

			// Max level
			if (nextUpgradeInfo == null)
			{
				return UpgradeAvailabilityState.EquipmentFull;
			}

			// Locked
			if (gameCore.playerProfile.level < nextUpgradeInfo.unlockLevel)
			{
				return eq.upgradeLevel == 0 ? UpgradeAvailabilityState.FeatureAvailable : UpgradeAvailabilityState.EquipmentLocked;
			}

			// Available
			return UpgradeAvailabilityState.EquipmentAvailable;
		}

		/// <summary>
		/// The default help requests complete at once with false.
		/// </summary>
		public virtual Task<bool> AskForHelpRequest(int equipmentId) { return Task.FromResult(false); }
		public virtual Task<bool> ProvideHelp(string friendId, int equipmentId) { return Task.FromResult(false); }
		/// <summary>
		/// Fix messages for ids not in the dictionary are ignored.
		/// </summary>
		public virtual void OnEquipmentFixedByFriend(EquipmentFixedMessage fixedMessage)
		{
			if (equipments.TryGetValue(fixedMessage.EquipmentId, out Equipment equipment))
			{
				equipment.OnFixedByFriend(fixedMessage);
			}
		}

		public virtual void ConfirmEquipmentFixing(int actorId) { }

		#region Logic implementation

		/// <summary>
		/// Gives persistentData a fresh list and creates an empty dictionary, then attaches every
		/// handler to its static event. Each subscription here has a matching removal in CleanUp. A
		/// new one added only here would stay attached to the static event after cleanup.
		/// </summary>
		protected override void PreStart()
		{
			base.PreStart();

			persistentData.equipmentData = new List<EquipmentData>(equipmentsInitialCapacity);
			equipments = new AutoKeyIntDictionary<Equipment>(equipmentsInitialCapacity);

			canEditEquip = true;

			StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event += OnEquipmentBirthEvent;
			StaticEvent<EquipmentDeathEvent.Delegate, int>.Event += OnEquipmentDeathEvent;
			StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event += OnEquipmentSelectionEvent;
			StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Event += OnEquipmentReselectionEvent;
			StaticEvent<Events.EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>.Event += OnEquipmentStateChangedEvent;
			StaticEvent<Events.EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Event += OnEquipmentStartPendingExerciseEvent;
			StaticEvent<Events.EquipmentSwitchPendingExerciseEvent.Delegate, Equipment>.Event += OnEquipmentSwitchPendingExerciseEvent;
			StaticEvent<Events.EquipmentCancelPendingExerciseEvent.Delegate, Equipment>.Event += OnEquipmentCancelPendingExerciseEvent;
			StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event += OnEquipmentStartExerciseEvent;
			StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Event += OnEquipmentSwitchExerciseEvent;
			StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Event += OnEquipmentEndExerciseEvent;
			StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Event += OnEquipmentEditModeEvent;
			StaticEvent<Events.EquipmentAssemblyStartEvent.Delegate, Equipment>.Event += OnEquipmentAssemblyStartEvent;
			StaticEvent<Events.EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event += OnEquipmentAssemblyCompleteEvent;
			StaticEvent<Events.EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event += OnEquipmentAssemblyCompleteConfirmedEvent;
			StaticEvent<Events.EquipmentRepairRequiredEvent.Delegate, Equipment>.Event += OnEquipmentRepairRequiredEvent;
			StaticEvent<Events.EquipmentStartRepairEvent.Delegate, Equipment>.Event += OnEquipmentStartRepairEvent;
			StaticEvent<Events.EquipmentEndRepairEvent.Delegate, Equipment>.Event += OnEquipmentEndRepairEvent;
			StaticEvent<Events.EquipmentStartUnlockingEvent.Delegate, Equipment>.Event += OnEquipmentUnlockedEvent;
			StaticEvent<Events.EquipmentUpgradedEvent.Delegate, Equipment, int>.Event += OnEquipmentUpgradedEvent;
		}

		/// <summary>
		/// Removes exactly the handlers that PreStart attached.
		/// </summary>
		protected override void CleanUp()
		{
			base.CleanUp();

			StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= OnEquipmentBirthEvent;
			StaticEvent<EquipmentDeathEvent.Delegate, int>.Event -= OnEquipmentDeathEvent;
			StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Event -= OnEquipmentSelectionEvent;
			StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>.Event -= OnEquipmentReselectionEvent;
			StaticEvent<Events.EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>.Event -= OnEquipmentStateChangedEvent;
			StaticEvent<Events.EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Event -= OnEquipmentStartPendingExerciseEvent;
			StaticEvent<Events.EquipmentSwitchPendingExerciseEvent.Delegate, Equipment>.Event -= OnEquipmentSwitchPendingExerciseEvent;
			StaticEvent<Events.EquipmentCancelPendingExerciseEvent.Delegate, Equipment>.Event -= OnEquipmentCancelPendingExerciseEvent;
			StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>.Event -= OnEquipmentStartExerciseEvent;
			StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>.Event -= OnEquipmentSwitchExerciseEvent;
			StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Event -= OnEquipmentEndExerciseEvent;
			StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Event -= OnEquipmentEditModeEvent;
			StaticEvent<Events.EquipmentAssemblyStartEvent.Delegate, Equipment>.Event -= OnEquipmentAssemblyStartEvent;
			StaticEvent<Events.EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Event -= OnEquipmentAssemblyCompleteEvent;
			StaticEvent<Events.EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event -= OnEquipmentAssemblyCompleteConfirmedEvent;
			StaticEvent<Events.EquipmentRepairRequiredEvent.Delegate, Equipment>.Event -= OnEquipmentRepairRequiredEvent;
			StaticEvent<Events.EquipmentStartRepairEvent.Delegate, Equipment>.Event -= OnEquipmentStartRepairEvent;
			StaticEvent<Events.EquipmentEndRepairEvent.Delegate, Equipment>.Event -= OnEquipmentEndRepairEvent;
			StaticEvent<Events.EquipmentStartUnlockingEvent.Delegate, Equipment>.Event -= OnEquipmentUnlockedEvent;
			StaticEvent<Events.EquipmentUpgradedEvent.Delegate, Equipment, int>.Event -= OnEquipmentUpgradedEvent;
		}

		/// <summary>
		/// minimumUpgradeAvailabilityLevel is filled here, so upgrade queries before Start compare
		/// against 0.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			// Non-positive unlock levels are mapped to int.MaxValue so they never win the Min.
			// Example: unlock levels {0, 4, 7} give 4. If every level is 0 or less, the result is
			// int.MaxValue and upgrades stay unavailable. Min throws on an empty upgrade table.
			minimumUpgradeAvailabilityLevel = DataTables.instance.equipmentUpgrades.Min(x => x.Value.unlockLevel <= 0 ? int.MaxValue : x.Value.unlockLevel);
		}

		#endregion
		#region IPersistent implementation

		/// <summary>
		/// Fresh default data consists only of the static equipment merged in from the presenter's
		/// list.
		/// </summary>
		void IPersistent.InitDefaultData()
		{
			InitStaticEquipment();
		}

		/// <summary>
		/// Replaces persistentData with the loaded object and builds wrappers for non-static
		/// records only. Static records are wrapped later by InitStaticEquipment in OnLoaded. Any
		/// other object type returns false and leaves state untouched.
		/// </summary>
		bool IPersistent.Deserialize(object obj)
		{
			if (obj is EquipmentPersistentData)
			{
				persistentData = (EquipmentPersistentData)obj;
				foreach (EquipmentData data in persistentData.equipmentData)
				{
					if (data.isStatic)
						continue;

					Equipment equipment = Binder.GetInstance<Equipment>();
					equipment.Init(data, 0);
					equipments.Add(data.id, equipment);
				}

				return true;
			}

			return false;
		}

		object IPersistent.Serialize()
		{
			return persistentData;
		}

		/// <summary>
		/// Clears the current equipment before a load, which sends death events for the dynamic
		/// ones.
		/// </summary>
		void IPersistent.OnPreLoad()
		{
			Reinit();
		}

		/// <summary>
		/// A failed load clears everything a second time. Either way, static equipment must be
		/// merged before SpawnEquipment, or static wrappers would not exist to bind.
		/// </summary>
		void IPersistent.OnLoaded(bool success)
		{
			if (!success)
			{
				Reinit();
				equipments.Clear();
				PostLoadCleanup();
			}

			InitStaticEquipment();
			SpawnEquipment();
		}

		/// <summary>
		/// Cleanup runs before each wrapper's OnPostLoad, so wrappers see corrected occupants and
		/// states.
		/// </summary>
		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			PostLoadCleanup();

			foreach (Equipment equipment in equipments.Values)
			{
				equipment.OnPostLoad(timePassedSinceSave, loadTimeUTC);
			}
		}

		/// <summary>
		/// When loading is skipped, the wrappers already present are spawned without merging static
		/// equipment again.
		/// </summary>
		void IPersistent.OnLoadSkipped()
		{
			SpawnEquipment();
		}

		#endregion

		#region IEquipmentManager implementation

		/// <summary>
		/// A filter applies only when it is given: estateTypeID of 0 or more, a non-null subtype, a
		/// non-null room, or a non-empty states list. The static id filter rejects only static
		/// equipment. For example, passing staticEquipmentID X counts every matching dynamic item
		/// plus the static item X.
		/// </summary>
		public int GetEquipmentsCount(int estateTypeID = -1, EstateType.Subtype? equipmentType = null, string roomName = null, StaticEquipmentID? staticEquipmentID = null, params EquipmentState[] states)
		{
			int count = 0;
			foreach (Equipment eq in equipments.Values)
			{
				if (estateTypeID >= 0 && estateTypeID != eq.estateType.id ||
					equipmentType != null && equipmentType != eq.estateType.itemType ||
					eq.isStatic && staticEquipmentID != null && eq.staticEquipmentId != staticEquipmentID ||
					roomName != null && roomName != eq.roomName ||
					states != null && states.Length > 0 && !states.Contains(eq.state))
				{
					continue;
				}

				count++;
			}

			return count;
		}

		/// <summary>
		/// Uses the same filters as the count above and returns the first match in dictionary
		/// enumeration order, or null.
		/// </summary>
		public Equipment FindEquipment(int estateTypeID = -1, EstateType.Subtype? equipmentType = null, string roomName = null, StaticEquipmentID? staticEquipmentID = null, params EquipmentState[] states)
		{
			foreach (Equipment eq in equipments.Values)
			{
				if (estateTypeID >= 0 && estateTypeID != eq.estateType.id ||
					equipmentType != null && equipmentType != eq.estateType.itemType ||
					eq.isStatic && staticEquipmentID != null && eq.staticEquipmentId != staticEquipmentID ||
					roomName != null && roomName != eq.roomName ||
					states != null && states.Length > 0 && !states.Contains(eq.state))
				{
					continue;
				}

				return eq;
			}

			return null;
		}

		/// <summary>
		/// Counts persisted records rather than wrappers, so static and dynamic equipment of the
		/// type are both included.
		/// </summary>
		public int GetEquipmentsCount(int equipmentType)
		{
			int count = 0;

			foreach (EquipmentData eqData in persistentData.equipmentData)
			{
				if (eqData.estateType.id == equipmentType)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Equipment is buyable only when SquareNeedForThis gives a requirement of 0 or more and
		/// the Club room's size in cells meets it.
		/// </summary>
		public bool IsCanBuyThis(int equipmentType)
		{
			EstateType estateForBuy = DataTables.instance.estateTypes[equipmentType];

			if (estateForBuy != null)
			{
				int clubSize = gameCore.roomManager.GetRoomSizeInCells(gameCore.roomManager.GetRoomNameOfType(RoomType.Club));
				int needClubForThisSize = SquareNeedForThis(equipmentType);

				if (needClubForThisSize > -1 && clubSize >= needClubForThisSize)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the club size needed to buy one more item of the type. Owning none returns 0.
		/// Owning n items returns countForGymSize[n-1], or -1 once n passes the array's length.
		/// Example: with {20, 40}, owning 0, 1, 2 and 3 gives 0, 20, 40 and -1.
		/// </summary>
		public int SquareNeedForThis(int equipmentType)
		{
			// Check avaliability for this type of equipment for plase in club
			EstateType estateForBuy = DataTables.instance.estateTypes[equipmentType];

			if (estateForBuy != null)
			{
				int haveItems = GetEquipmentsCount(equipmentType);
				if (haveItems <= 0) return 0;
				if (haveItems - 1 >= estateForBuy.countForGymSize.Length) return -1;
				return estateForBuy.countForGymSize[haveItems - 1];
			}

			return -1;
		}

		#endregion

		#region IShopPurchaseProtocol implementation

		/// <summary>
		/// Shop previews and purchases are refused by default.
		/// </summary>
		public virtual bool InitPreview(EstateShopItem item, Action<bool> onFinishedPreview)
		{
			return false;
		}

		public virtual bool ConfirmPurchase()
		{
			return false;
		}

		public virtual void CancelPurchase()
		{
		}

		public virtual void RestoreOwnedItem(EstateShopItem item)
		{
		}

		#endregion

		#region IIAPShopPurchaseProtocol implementation

		public virtual void BuyIAP(string iapProductId)
		{

		}

		#endregion

		/// <summary>
		/// Death events go only to dynamic equipment, which OnEquipmentDeathEvent turns into
		/// presenter destroy requests. Static scene equipment is not destroyed. Afterwards both
		/// stores are emptied together.
		/// </summary>
		protected virtual void Reinit()
		{
			foreach (KeyValuePair<int, Equipment> pair in equipments)
			{
				if (pair.Value.isStatic)
					continue;

				StaticEvent<EquipmentDeathEvent.Delegate, int>.Send(pair.Key);
			}

			persistentData.equipmentData.Clear();
			equipments.Clear();
		}

		/// <summary>
		/// Passing InvalidId asks to clear the selection.
		/// </summary>
		void Reset()
		{
			SelectEquipmentRequest(EquipmentData.InvalidId);
		}

		/// <summary>
		/// Works on persisted records, not wrappers. An occupant is cleared when the person is
		/// missing, not in Workout, or working out on another equipment, and Working then drops to
		/// Idle. A WorkPending record with no person in WorkoutPending on it returns to Idle with
		/// no occupant.
		/// </summary>
		void PostLoadCleanup()
		{
			foreach (EquipmentData equipmentData in persistentData.equipmentData)
			{
				if (equipmentData.occupantCharacterId != PersonData.InvalidId)
				{
					if (!gameCore.personManager.persons.TryGetValue(equipmentData.occupantCharacterId, out var person) ||
						person.state != PersonState.Workout ||
						person.workoutEquipmentId != equipmentData.id)
					{
						Debug.LogWarning("Cleaning up wrong (not found) occupant character id on equipment.");
						equipmentData.occupantCharacterId = PersonData.InvalidId;
						if (equipmentData.state == EquipmentState.Working)
						{
							equipmentData.state = EquipmentState.Idle;
						}
					}
				}

				if (equipmentData.state == EquipmentState.WorkPending &&
					gameCore.personManager.persons.Values.Count(x => x.workoutEquipmentId == equipmentData.id && x.state == PersonState.WorkoutPending) == 0)
				{
					Debug.LogWarning("Cleaning up wrong equipment state (WorkPending) on equipment because corresponding character not found.");
					equipmentData.state = EquipmentState.Idle;
					equipmentData.occupantCharacterId = PersonData.InvalidId;
				}
			}
		}

		/// <summary>
		/// First pass, over saved static records. A record found in the presenter's list with the
		/// same type is wrapped with that entry's showAtLevel. A type mismatch is removed. A record
		/// missing from the list is kept as dynamic if its type has keepIfWasStatic, and removed
		/// otherwise. Second pass: each list entry still without a record gets a new record and
		/// wrapper.
		/// </summary>
		void InitStaticEquipment()
		{
			var staticEquipmentList = Presenter.GetStaticEquipmentList();

			// The loop walks a copy because RemoveAll below changes the persisted list during
			// iteration.
			foreach (EquipmentData equipmentData in persistentData.equipmentData.ToList())
			{
				if (!equipmentData.isStatic)
					continue;

				if (staticEquipmentList.Any(eq => eq.Key == equipmentData.staticEquipmentId))
				{
					var staticEquipment = staticEquipmentList.First(eq => eq.Key == equipmentData.staticEquipmentId);

					if (staticEquipment.Value.estateType == equipmentData.estateType.id)
					{
						// Non-editable static equipment always takes its placement from the list,
						// which overrides any saved placement.
						if (!staticEquipment.Value.isEditable)
							equipmentData.placement = staticEquipment.Value.placement;

						Equipment equipment = Binder.GetInstance<Equipment>();
						equipment.Init(equipmentData, staticEquipment.Value.showAtLevel);
						equipments.Add(equipmentData.id, equipment);
					}
					else
						persistentData.equipmentData.RemoveAll(eq => eq.id == equipmentData.id);
				}
				else if (equipmentData.estateType.keepIfWasStatic)
				{
					// Make dynamic equipment if it was erased from static equipment list
					equipmentData.staticEquipmentName = null;

					Equipment equipment = Binder.GetInstance<Equipment>();
					equipment.Init(equipmentData, 0);
					equipments.Add(equipmentData.id, equipment);
				}
				else
					persistentData.equipmentData.RemoveAll(eq => eq.id == equipmentData.id);
			}

			foreach (var se in staticEquipmentList)
			{
				// This checks the persisted records after the first pass's removals, so entries
				// removed for a type mismatch are recreated with the current type.
				if (!persistentData.equipmentData.Any(eq => eq.isStatic && eq.staticEquipmentId == se.Key))
				{
					if (DataTables.instance.estateTypes.TryGetValue(se.Value.estateType, out var estateType))
					{
						int id = equipments.ProposeKey();
						EquipmentData data = new EquipmentData(id, estateType, se.Key, se.Value);
						persistentData.equipmentData.Add(data);

						Equipment equipment = Binder.GetInstance<Equipment>();
						equipment.Init(data, se.Value.showAtLevel);
						equipments.Add(id, equipment);
					}
				}
			}
		}

		/// <summary>
		/// Static wrappers are bound to existing presenter objects and are skipped without a
		/// presenter. Dynamic ones are announced through the birth event with restored set to true,
		/// and OnEquipmentBirthEvent turns that into a create request.
		/// </summary>
		void SpawnEquipment()
		{
			foreach (Equipment equipment in equipments.Values)
			{
				if (equipment.isStatic)
				{
					if (Presenter == null)
						continue;

					Presenter.BindStaticEquipmentRequest(equipment.id, equipment.staticEquipmentId, equipment);
				}
				else
				{
					StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Send(equipment, true);
				}
			}
		}

		/// <summary>
		/// Every birth is forwarded to the presenter as a create request when a presenter exists.
		/// </summary>
		void OnEquipmentBirthEvent(Equipment equipment, bool restored)
		{
			if (Presenter != null)
			{
				Presenter.CreateEquipmentRequest(equipment.id, equipment);
			}
		}

		void OnEquipmentDeathEvent(int id)
		{
			if (Presenter != null)
			{
				Presenter.DestroyEquipmentRequest(id);
			}
		}

		void OnEquipmentSelectionEvent(Equipment equipment, bool selected)
		{
			SetSelectionEvent?.Invoke(equipment.id, selected);
		}

		void OnEquipmentReselectionEvent(Equipment equipment)
		{
			ReselectEvent?.Invoke(equipment.id);
		}

		void OnEquipmentStateChangedEvent(Equipment equipment, EquipmentState oldState, EquipmentState newState)
		{
			EquipmentStateChangedEvent?.Invoke(equipment.id, oldState, newState);
		}

		/// <summary>
		/// Equipment being edited leaves edit mode before a pending exercise is reported on it.
		/// </summary>
		void OnEquipmentStartPendingExerciseEvent(Equipment equipment)
		{
			if (equipment.id == editingEquipmentId)
			{
				EditEquipmentRequest(EquipmentData.InvalidId);
			}

			EquipmentStartPendingExerciseEvent?.Invoke(equipment.id);
		}

		void OnEquipmentSwitchPendingExerciseEvent(Equipment equipment)
		{
			EquipmentSwitchPendingExerciseEvent?.Invoke(equipment.id);
		}

		void OnEquipmentCancelPendingExerciseEvent(Equipment equipment)
		{
			EquipmentCancelPendingExerciseEvent?.Invoke(equipment.id);
		}

		/// <summary>
		/// As with pending exercise, editing ends before the presenter is asked to start the
		/// animation.
		/// </summary>
		void OnEquipmentStartExerciseEvent(Equipment equipment, int exerciseAnimation, float speed)
		{
			if (equipment.id == editingEquipmentId)
			{
				EditEquipmentRequest(EquipmentData.InvalidId);
			}

			if (Presenter != null)
			{
				Presenter.EquipmentStartExerciseRequest(equipment.id, exerciseAnimation, speed);
			}
		}

		void OnEquipmentSwitchExerciseEvent(Equipment equipment, int exerciseAnimation, float speed)
		{
			if (Presenter != null)
			{
				Presenter.EquipmentSwitchExerciseRequest(equipment.id, exerciseAnimation, speed);
			}
		}

		void OnEquipmentEndExerciseEvent(Equipment equipment)
		{
			if (Presenter != null)
			{
				Presenter.EquipmentEndExerciseRequest(equipment.id);
			}
		}

		/// <summary>
		/// A null equipment is reported as InvalidId, for the case where no equipment is being
		/// edited.
		/// </summary>
		void OnEquipmentEditModeEvent(Equipment equipment, bool canSellOrStore)
		{
			SetEditModeEvent?.Invoke(equipment == null ? EquipmentData.InvalidId : equipment.id, canSellOrStore);
		}

		void OnEquipmentAssemblyStartEvent(Equipment equipment)
		{
			EquipmentAssemblyStartEvent?.Invoke(equipment.id);
		}

		void OnEquipmentAssemblyCompleteEvent(Equipment equipment, bool skipped)
		{
			EquipmentAssemblyCompleteEvent?.Invoke(equipment.id, skipped);
		}

		void OnEquipmentAssemblyCompleteConfirmedEvent(Equipment equipment)
		{
			EquipmentAssemblyCompleteConfirmedEvent?.Invoke(equipment.id);
		}

		void OnEquipmentRepairRequiredEvent(Equipment equipment)
		{
			EquipmentRepairRequiredEvent?.Invoke(equipment.id);
		}

		void OnEquipmentStartRepairEvent(Equipment equipment)
		{
			EquipmentStartRepairEvent?.Invoke(equipment.id);
		}

		void OnEquipmentEndRepairEvent(Equipment equipment)
		{
			EquipmentEndRepairEvent?.Invoke(equipment.id);
		}

		/// <summary>
		/// Relays the static start-unlocking event as EquipmentStartUnlockingEvent.
		/// </summary>
		void OnEquipmentUnlockedEvent(Equipment equipment)
		{
			EquipmentStartUnlockingEvent?.Invoke(equipment.id);
		}

		/// <summary>
		/// Forwards the new upgrade level along with the id.
		/// </summary>
		void OnEquipmentUpgradedEvent(Equipment equipment, int upgradeLevel)
		{
			EquipmentUpgradedEvent?.Invoke(equipment.id, upgradeLevel);
		}
	}
}
