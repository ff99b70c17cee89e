/*
 * Game-side equipment controller that keeps three pieces of interaction state apart: the selected
 * equipment, the equipment in edit mode (move, sell or store), and a shop item being previewed
 * before purchase. A shop purchase runs in order. InitPreview hands a preview equipment to the
 * presenter, and OnEquipmentPreviewFinished stores the chosen placement and reports back through
 * the saved callback. ConfirmPurchase then spends money and creates or unlocks the equipment,
 * while CancelPurchase discards the preview instead. The same class also prices sales and
 * upgrades, starts repairs, relays help requests to the server and grants style rewards. PreStart
 * subscribes to person selection, assembly-confirmed and room-deactivated events, and CleanUp
 * removes those subscriptions.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using GalraLio.Utils;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using EventSystem = GalraLio.MyGym.Core.EventSystem;
using Analytics = GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
namespace GalraLio.MyGym.Logic.Estate.Facade
{
    public class EquipmentManagerGame : EquipmentManagerBase
    {
        [Inject]
        public IRewarder Rewarder { set; get; }

        [Inject]
        public IStorage Storage { set; get; }

        [Inject]
        public LogicTutorial LogicTutorial { set; get; }

        [Inject]
        public ShoppingProvider ShoppingProvider { set; get; }

        [Inject]
        public Game Game { set; get; }

        public override EstateShopItem ItemToBuy{ get { return itemToBuy_; } }

        /// <summary>
        /// EquipmentData.InvalidId is the "nothing selected" sentinel, so selection is a single id
        /// compared against it.
        /// </summary>
        public override bool hasSelection => selectedEquipmentId_ != EquipmentData.InvalidId;
        public override int selectedEquipmentId => selectedEquipmentId_;

        /// <summary>
        /// Edit mode also counts an active shop preview, so callers treat a pending purchase like
        /// editing and block other equipment actions during it.
        /// </summary>
        public override bool isInEditMode =>
            pendingEquipment != null || editingEquipmentId_ != EquipmentData.InvalidId;

        public override int editingEquipmentId => editingEquipmentId_;

        public override Resource repairCost => RepairCost;
        /// <summary>
        /// Counts stored resources of the repair cost's type only, not the amount, so a cost of one
        /// Wrench with three in storage gives 3.
        /// </summary>
        public override int repairResourcesAvailable => Storage.GetResourcesCount(RepairCost.Type);
        public override int maxSameEquipmentCount => maxSameCount;
        /// <summary>
        /// The debug flag swaps in a separate cost table so wear can be tested quickly without
        /// editing the inspector values.
        /// </summary>
        public override EquipmentUseHPCosts[] useHPCosts => DebugHacks.fastEquipmentBreakage ? DebugHacks.fastEquipmentBreakageCosts : equipmentUseHPCosts;
        public override int initialHP => equipmentInitialHP;
        public override int minHP => equipmentMinHP;
        public override int maxHP => equipmentMaxHP;

        [Inject]
        public IServerApi ServerApi { set; get; }

        [Inject]
        public EquipDecorBought EquipDecorBought { set; get; }

        /// <summary>
        /// Holds InvalidId when no equipment is in edit mode; while it is set, selection requests
        /// for a real id are redirected into edit requests.
        /// </summary>
        protected int editingEquipmentId_ = EquipmentData.InvalidId;

        [Header("Equipment repair")]
        public int equipmentInitialHP = EquipmentData.equipmentDefaultInitialHP;
        public int equipmentMaxHP = EquipmentData.equipmentDefaultMaxHP;
        public int equipmentMinHP = EquipmentData.equipmentDefaultMinHP;
        [Tooltip("Equipment repair time (in seconds).")]
        public float equipmentRepairTime = 30 * 60;

        protected bool equipmentSelectionEnabled = true;

        [ReorderableList]
        public EquipmentUseHPCosts[] equipmentUseHPCosts = new EquipmentUseHPCosts[]
            {new(0, 1), new(1, 2), new(2, 4)};

        [Header("Equipment limits")]
        public int maxSameCount = 4;

        protected int selectedEquipmentId_ = EquipmentData.InvalidId;
        
        /// <summary>
        /// Completion callback supplied by the shop; it is copied and cleared before being invoked,
        /// so it fires at most once per preview.
        /// </summary>
        protected System.Action<bool> equipmentPreviewCallback;

        /// <summary>
        /// Builds a new Resource of one Wrench on every read, so repairCost and the repair price
        /// always reflect this fixed amount.
        /// </summary>
        protected Resource RepairCost => new(Storable.OfType<Wrench>(), 1);
        protected EstateShopItem itemToBuy_;
        /// <summary>
        /// The equipment shown in preview mode. For a new purchase it is a fresh instance with
        /// InvalidId, and for a static-equipment unlock it is the existing placed instance.
        /// </summary>
        protected Equipment pendingEquipment;
        /// <summary>
        /// Set while selection events are being sent so that a handler calling back into
        /// SelectEquipmentRequest gets false instead of recursing.
        /// </summary>
        protected bool selectionLoopGuard;

        /// <summary>
        /// Applies a placement pushed from outside only when it differs from the current one; an
        /// unknown id is logged and ignored.
        /// </summary>
        public void OnEquipmentPlacementUpdated(int id, EquipmentPlacement placement)
        {
            if (equipmentsAutoKey.TryGetValue(id, out var eq))
            {
                if (eq.placement != placement)
                {
                    eq.SetPlacement(placement);
                }
            }
            else
            {
                Debug.LogErrorFormat("Cannot find equipment with id {0} to set placement.", id);
            }
        }

        protected override void PreStart()
        {
            // Base setup runs before the static event subscriptions are added.
            base.PreStart();

            EventSystem.StaticEvent<Persons.Events.SetSelectionEvent.Delegate, Person, bool, bool>.Event +=
                OnPersonSetSelectionEvent;

            EventSystem.StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event +=
                OnEquipmentAssemblyCompleteConfirmedEvent;

            EventSystem.StaticEvent<Rooms.Events.RoomDeactivatedEvent.Delegate, Data.Room.RoomType>.Event +=
                OnRoomDeactivatedEvent;
        }

        protected override void CleanUp()
        {
            // Each handler added in PreStart is removed here; static events would otherwise keep
            // calling into this instance after cleanup.
            base.CleanUp();

            EventSystem.StaticEvent<Persons.Events.SetSelectionEvent.Delegate, Person, bool, bool>.Event -=
                OnPersonSetSelectionEvent;

            EventSystem.StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Event -=
                OnEquipmentAssemblyCompleteConfirmedEvent;

            EventSystem.StaticEvent<Rooms.Events.RoomDeactivatedEvent.Delegate, Data.Room.RoomType>.Event -=
                OnRoomDeactivatedEvent;
        }

        /// <summary>
        /// Returns true when the request is settled, including a repeat of the current id, and
        /// false when selection is disabled, re-entered, blocked by a preview or the target is
        /// missing or not selectable. For example, with 5 selected, a request for selectable 7 sets
        /// 7 and then sends (5, false) followed by (7, true). A request for InvalidId with nothing
        /// selected returns true and sends no events.
        /// </summary>
        public override bool SelectEquipmentRequest(int id)
        {
            if (!equipmentSelectionEnabled || selectionLoopGuard)
            {
                return false;
            }

            if (pendingEquipment != null)
            {
                return false;
            }

            // In edit mode, picking another real equipment switches which one is being edited
            // instead of selecting it.
            if (editingEquipmentId_ != EquipmentData.InvalidId &&
                id != EquipmentData.InvalidId)
            {
                EditEquipmentRequest(id);
                return true;
            }

            if (id != selectedEquipmentId_)
            {
                var oldId = selectedEquipmentId_;
                Equipment oldSelectEq = null;
                Equipment newSelectEq = null;

                // The old equipment is fetched before the id changes so its deselection event can
                // be sent afterwards.
                if (oldId != EquipmentData.InvalidId)
                {
                    equipmentsAutoKey.TryGetValue(oldId, out oldSelectEq);
                }

                if (id == EquipmentData.InvalidId)
                {
                    selectedEquipmentId_ = EquipmentData.InvalidId;
                }
                else
                {
                    if (pendingEquipment == null &&
                        equipmentsAutoKey.TryGetValue(id, out newSelectEq) &&
                        newSelectEq.isSelectable)
                    {
                        selectedEquipmentId_ = id;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Both the deselect and select events are sent under the guard, and the new id is
                // already stored before they go out.
                selectionLoopGuard = true;

                if (oldSelectEq != null)
                {
                    EventSystem.StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(oldSelectEq, false);
                }

                if (newSelectEq != null)
                {
                    EventSystem.StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(newSelectEq, true);

                    // Analytics records selections only, using the estate type's localization id
                    // as the name.
                    Analytics.DetailedGameEvent("Equipment Select", "Equipment Name",
                        newSelectEq.estateType.locNameId);
                }

                selectionLoopGuard = false;
            }

            return true;
        }

        public override bool IsSelected(int id)
        {
            return selectedEquipmentId_ == id;
        }

        public override bool IsEditableEquipment(int id)
        {
            return
                id != EquipmentData.InvalidId &&
                equipmentsAutoKey.TryGetValue(id, out var eq) &&
                eq.isEditable;
        }

        /// <summary>
        /// Enters edit mode for an editable equipment, switches it to another one, or leaves edit
        /// mode when given InvalidId. It returns false while a preview is pending, when editing is
        /// not allowed, when the id already being edited is passed again, or when asked to leave
        /// while not editing.
        /// </summary>
        public override bool EditEquipmentRequest(int id)
        {
            if (pendingEquipment != null)
            {
                return false;
            }

            if (!canEditEquip)
            {
                return false;
            }

            if (id != EquipmentData.InvalidId)
            {
                if (id != editingEquipmentId_)
                {
                    if (equipmentsAutoKey.TryGetValue(id, out var eq) && eq.isEditable)
                    {
                        // A different selected equipment is cleared and any selected person is
                        // deselected, so edit mode never runs alongside a selection.
                        if (selectedEquipmentId_ != EquipmentData.InvalidId &&
                            selectedEquipmentId_ != id)
                        {
                            SelectEquipmentRequest(EquipmentData.InvalidId);
                        }

                        PersonManager.SelectCharacterRequest(PersonData.InvalidId);

                        editingEquipmentId_ = id;

                        // The flag sent with the event tells listeners whether this equipment may
                        // be sold or stored.
                        EventSystem.StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Send(
                            eq, eq.canSellOrStore
                        );

                        return true;
                    }
                }
            }
            else if (editingEquipmentId_ != EquipmentData.InvalidId)
            {
                editingEquipmentId_ = EquipmentData.InvalidId;

                // A null equipment with false tells listeners that edit mode has ended.
                EventSystem.StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Send(null, false);

                // Leaving edit mode saves this frame, which persists any placement changes made
                // while editing.
                ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignored for the equipment currently in edit mode. On confirmation the estate type's
        /// style value is granted as a reward.
        /// </summary>
        public override void ConfirmAssemblyCompleteRequest(int id)
        {
            if (id != editingEquipmentId_ && equipmentsAutoKey.TryGetValue(id, out var eq))
            {
                eq.ConfirmAssemblyComplete();
                GiveStyleReward(id);
            }
        }

        public override bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx)
        {
            // Requests made without an initiator are treated as player-initiated.
            return UseEquipmentRequest(id, characterId, exerciseTierIdx, ExerciseInitiator.Player);
        }

        public override bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx,
            ExerciseInitiator initiator)
        {
            // Training cannot start while any equipment is in edit mode.
            if (editingEquipmentId_ != EquipmentData.InvalidId)
            {
                return false;
            }

            // Every id must be valid and known, and the person must be both player-controllable
            // and trainable by the player before the equipment state is checked.
            if (id != EquipmentData.InvalidId &&
                characterId != PersonData.InvalidId &&
                exerciseTierIdx >= 0 &&
                equipmentsAutoKey.TryGetValue(id, out var eq) &&
                PersonManager.persons.TryGetValue(characterId, out var character) &&
                character.isPlayerControllable && character.canBeTrainedByPlayer)
            {
                // Only idle, unoccupied equipment can start an exercise, and its estate type must
                // also exist in the data tables.
                if (eq.state == EquipmentState.Idle && !eq.isOccupied)
                {
                    if (DataTables.instance.estateTypes.TryGetValue(eq.estateType.id, out var estateType))
                    {
                        // The tier index must be below the number of exercise ids defined for the
                        // estate type. The person manager then decides whether the exercise
                        // starts.
                        if (exerciseTierIdx < estateType.exercisesIds.Length)
                        {
                            if (PersonManager.UseEquipmentRequest(character, eq, estateType.exercises[exerciseTierIdx],
                                    initiator))
                            {
                                // After a successful start the equipment selection is cleared.
                                SelectEquipmentRequest(EquipmentData.InvalidId);

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sells the equipment currently in edit mode and does nothing when nothing is being edited
        /// or no price can be found. After any sale the state is saved on the same frame.
        /// </summary>
        public override void SellEditedEquipment()
        {
            if (editingEquipmentId_ == EquipmentData.InvalidId)
            {
                return;
            }

            if (!equipmentsAutoKey.TryGetValue(editingEquipmentId_, out var eq))
            {
                return;
            }

            var sellPrice = GetSellPrice(editingEquipmentId_);
            if (sellPrice == null)
            {
                return;
            }

            if (sellPrice.Amount == 0)
            {
                // A zero price removes the equipment without a reward or analytics event.
                DestroyEquipment(editingEquipmentId_);
            }
            else
            {
                SendAnalytic(eq.estateType);

                // Training equipment uses the fixed spending label "Sell Equipment", while other
                // subtypes put their subtype name into the label.
                if (eq.estateType.itemType == EstateType.Subtype.Training)
                {
                    Rewarder.GiveReward(new CurrencyReward(sellPrice,
                        new Analytics.SpendingInfo("Sell Equipment", eq.estateType.locNameId)));
                }
                else
                {
                    Rewarder.GiveReward(new CurrencyReward(sellPrice,
                        new Analytics.SpendingInfo($"Sell {eq.estateType.itemType}", eq.estateType.locNameId)));
                }

                DestroyEquipment(editingEquipmentId_);
            }

            ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);
        }

        /// <summary>
        /// Reports a sale for an estate type that has a price, using its coin price when present
        /// and otherwise its FitBucks price.
        /// </summary>
        void SendAnalytic(EstateType estateType)
        {
            if (estateType.price == null) return;
            ICurrency currency = (ICurrency)estateType.price.Coins() ?? estateType.price.FitBucks();
            
            Analytics.GameEvent (
                $"Sell {estateType.itemType}",
                new Analytics.GameEventParam("Level", PlayerProfile.level),
                new Analytics.GameEventParam($"{estateType.itemType} Name", estateType.locNameId),
                new Analytics.GameEventParam($"{estateType.itemType} Price", currency.Amount),
                new Analytics.GameEventParam($"{estateType.itemType} Price Type", currency.Type)
            );
        }

        public override void UnlockEquipmentRequest(int id)
        {
            if (equipmentsAutoKey.TryGetValue(id, out var eq))
            {
                // The save is scheduled only when the equipment accepts the unlock.
                if (eq.UnlockRequest())
                {
                    ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);
                }
            }
        }

        /// <summary>
        /// Builds the sell price from a base price and upgrade refunds, in the currency of the base
        /// price. The base price comes from multiPrice when present, indexed by how many others of
        /// the same type exist and capped at the last entry. For example, with three entries and
        /// five owned, otherCount is 4 and entry 2 is used. The coin or FitBucks amount is
        /// multiplied by sellMultiplier and truncated, so 1000 coins at 0.5 gives 500.
        /// </summary>
        public override ICurrency GetSellPrice(int equipmentId)
        {
            var balanceData = DataTables.instance.balanceData;
            if (equipmentsAutoKey.TryGetValue(editingEquipmentId, out Equipment e))
            {
                // The equipment being priced is excluded from the count, and the result is clamped
                // at zero.
                var otherCount        = Math.Max(0, GetEquipmentsCount(e.estateType.id) - 1);
                var multiPriceCount = e.estateType.multiPrice?.Count ?? 0;
                ItemPrice itemPrice =
                    multiPriceCount > 0 ? e.estateType.multiPrice[Math.Min(otherCount, multiPriceCount - 1)] : e.estateType.price;
                int sellPrice;
                ICurrency iCurrency;
                if (itemPrice == null)
                {
                    // With no price entry, the estate type's own sellPrice is used and treated as
                    // coins.
                    sellPrice = e.estateType.sellPrice;
                    iCurrency = Currency<Coins>.Create(sellPrice);
                }
                else
                {
                    iCurrency = itemPrice.Currencies.FirstOrDefault(entry =>
                        entry.Type.Equals(CurrencyType.Coins) || entry.Type.Equals(CurrencyType.FitBucks));
                    sellPrice = (int)((iCurrency?.Amount ?? 0) * balanceData.Equipment.sellMultiplier);
                }

                // Each upgrade level from 1 to the current level adds floor(costAmount *
                // sellUpgradeMultiplier), stopping at the first level with no table entry. For
                // example, costs of 200 and 400 at 0.25 add 50 + 100 = 150.
                for (int i = 1; i <= e.upgradeLevel; i++)
                {
                    if (!DataTables.instance.equipmentUpgrades.TryGetValue(
                            new EquipmentUpgradeInfo.Key(e.estateType.id, i), out var info))
                        break;

                    sellPrice += Mathf.FloorToInt(info.costAmount * balanceData.Equipment.sellUpgradeMultiplier);
                }

                // The price never drops below 1.
                sellPrice = Mathf.Max(1, sellPrice);

                // A currency other than Coins or FitBucks falls through to the error log and
                // returns null.
                switch (iCurrency?.Type)
                {
                    case CurrencyType.Coins: return sellPrice.Of<Coins>();
                    case CurrencyType.FitBucks: return sellPrice.Of<FitBucks>();
                }
            }

            Debug.LogError($"Can't find price for equipment id {equipmentId}");
            return null;
        }

        /// <summary>
        /// Repair is priced at one Wrench, checked against the Wrench count in storage, and lasts
        /// equipmentRepairTime. On success the equipment becomes selected.
        /// </summary>
        public override bool StartRepairEquipmentRequest(int id)
        {
            if (equipmentsAutoKey.TryGetValue(id, out var eq))
            {
                if (eq.RepairEquipmentRequest(
                        new ItemPrice
                        {
                            Resources = new() {RepairCost}
                        },
                        repairResourcesAvailable,
                        equipmentRepairTime
                    ))
                {
                    SelectEquipmentRequest(id);
                    return true;
                }
            }

            return false;
        }

        public override void SetEquipmentSelectionMode(bool allowSelection)
        {
            // Deselection has to happen before the flag is cleared, because SelectEquipmentRequest
            // rejects every call once selection is disabled.
            if (!allowSelection && selectedEquipmentId_ != PersonData.InvalidId)
            {
                SelectEquipmentRequest(EquipmentData.InvalidId);
            }

            equipmentSelectionEnabled = allowSelection;
        }

        /// <summary>
        /// Upgrades to the next level listed in the upgrade table. It fails with a warning when no
        /// such level exists or the profile level is below the unlock level, and fails silently
        /// when the money cannot be spent. FitBucks may be used only when canSpendFitBucks allows
        /// it.
        /// </summary>
        public override bool UpgradeEquipment(int id, bool canSpendFitBucks)
        {
            if (equipmentsAutoKey.TryGetValue(id, out var eq))
            {
                if (!DataTables.instance.equipmentUpgrades.TryGetValue(
                        new EquipmentUpgradeInfo.Key(eq.estateType.id, eq.upgradeLevel + 1), out var upgradeInfo))
                {
                    Debug.LogWarningFormat("Equipment {0} (Estate type: {1}) is already at max upgrade level ({2}).",
                        id, eq.estateType.id, eq.upgradeLevel);

                    return false;
                }

                if (PlayerProfile.level < upgradeInfo.unlockLevel)
                {
                    Debug.LogWarningFormat(
                        "Cannot upgrade equipment {0} (Estate type: {1}) to level {2}, your profile level ({3}) is too low.",
                        id, eq.estateType.id, eq.upgradeLevel + 1, PlayerProfile.level);

                    return false;
                }

                if (!PlayerProfile.SpendMoney(upgradeInfo.Price,
                        new Analytics.SpendingInfo("UpgradeEquipment", eq.estateType.locNameId),
                        out int spentAmount, canSpendFitBucks))
                {
                    return false;
                }

                // The equipment is upgraded only after the money has been spent.
                eq.Upgrade();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends a help request for known equipment and returns whether the server answered OK. The
        /// equipment's OnHelpRequested runs after the server call returns, whatever the result, and
        /// an unknown id returns false without contacting the server.
        /// </summary>
        public override async System.Threading.Tasks.Task<bool> AskForHelpRequest(int equipmentId)
        {
            if (equipmentsAutoKey.TryGetValue(equipmentId, out var eq))
            {
                ApiResponse<GenericResponseStatus> result = await ServerApi.AskForHelpAsync(equipmentId);

                eq.OnHelpRequested();

                return result.IsOk;
            }

            return false;
        }

        /// <summary>
        /// Keeps equipment selection in step with person selection. Selecting a person who is
        /// working out selects their equipment, and deselecting that person clears it. Any
        /// selection change for a person not on equipment clears the equipment selection.
        /// </summary>
        void OnPersonSetSelectionEvent(Person person, bool selected, bool focus)
        {
            if (person.workoutEquipmentId != EquipmentData.InvalidId)
            {
                if (selected && person.workoutEquipmentId != selectedEquipmentId_)
                {
                    SelectEquipmentRequest(person.workoutEquipmentId);
                }
                else if (!selected && person.workoutEquipmentId == selectedEquipmentId_)
                {
                    SelectEquipmentRequest(EquipmentData.InvalidId);
                }
            }
            else
            {
                SelectEquipmentRequest(EquipmentData.InvalidId);
            }
        }

        /// <summary>
        /// Starts a purchase preview and remembers the shop item only if the preview actually
        /// starts.
        /// </summary>
        public override bool InitPreview(EstateShopItem item,
            System.Action<bool> onFinishedPreview)
        {
            if (itemToBuy_ != null)
            {
                // Clearing the old callback before cancelling keeps the discarded preview from
                // reporting false to its shop callback.
                equipmentPreviewCallback = null;

                if (pendingEquipment != null)
                {
                    CancelEquipmentPreview();
                }

                itemToBuy_ = null;
            }

            // Equipment and decor items preview a new instance, with the item id used as the
            // estate type id.
            if (item.Type == ShopItemType.Equipment || item.Type == ShopItemType.Decor)
            {
                if (RequestEquipmentPreview(item.Id, onFinishedPreview))
                {
                    itemToBuy_ = item;
                    return true;
                }
            }
            else
            {
                // Other items look up a locked static equipment type in the Club room, then
                // preview unlocking its placed instance.
                if (FindAvailableLockedStaticEquipment(Data.Room.RoomType.Club, item.Id) is { } staticEquipmentType)
                {
                    var id = FindStaticEquipmentInRoom(staticEquipmentType);
                    if (id != EquipmentData.InvalidId)
                    {
                        if (RequestEquipmentUnlockPreview(id, onFinishedPreview))
                        {
                            itemToBuy_ = item;
                            return true;
                        }
                    }
                    else
                    {
                        Debug.LogError("Cannot find static equipment.");
                        return false;
                    }
                }
                else
                {
                    Debug.LogError("Cannot find available locked static equipment.");
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Spends the price and finalizes the previewed item. If spending fails it returns false
        /// and leaves the preview and item in place.
        /// </summary>
        public override bool ConfirmPurchase()
        {
            if (itemToBuy_ != null)
            {
                if (itemToBuy_.Type == ShopItemType.Equipment || itemToBuy_.Type == ShopItemType.Decor)
                {
                    if (PlayerProfile.SpendMoney(itemToBuy_.Price
                            , new Analytics.SpendingInfo(itemToBuy_.Category, itemToBuy_.Estate.locNameId)))
                    {
                        presenter?.EquipmentEndPreviewModeRequest();

                        EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>
                            .Send(null);
                        
                        // Analytics runs before the equipment is created, so "Already bought
                        // count" covers only copies owned before this purchase.
                        SendAnalytic(itemToBuy_);
                        
                        // The new equipment is built from the preview's estate type and the
                        // placement stored by OnEquipmentPreviewFinished.
                        CreateEquipment(pendingEquipment.estateType.id, pendingEquipment.placement);

                        EventSystem.StaticEvent<Achievements.EquipDecorPurchase.Delegate, EstateType>
                            .Send(pendingEquipment.estateType);

                        EquipDecorBought.Dispatch(pendingEquipment);
                        
                        pendingEquipment = null;
                        itemToBuy_ = null;

                        return true;
                    }
                }
                else
                {
                    if (PlayerProfile.SpendMoney(itemToBuy_.Price
                            , new Analytics.SpendingInfo(itemToBuy_.Category, itemToBuy_.Estate.locNameId)))
                    {
                        presenter?.EquipmentEndPreviewModeRequest();

                        EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(null);
                        
                        SendAnalytic(itemToBuy_);
                        
                        // For static equipment the previewed instance already exists, so it is
                        // unlocked by id rather than created.
                        UnlockEquipmentRequest(pendingEquipment.id);

                        pendingEquipment = null;
                        itemToBuy_ = null;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reports a purchase in coins when the coin amount is nonzero, otherwise in FitBucks. For
        /// example, 0 coins and 20 FitBucks is reported as FitBucks 20, and when neither exists no
        /// event is sent.
        /// </summary>
        void SendAnalytic(EstateShopItem item)
        {
            ICurrency priceCurrency;
            ICurrency iCurrency = (item.Price.Coins()?.Amount ?? 0) == 0 ? item.Price.FitBucks() : item.Price.Coins();
            if (iCurrency == null) 
                return;
            priceCurrency = iCurrency;
            var items = new List<Analytics.GameEventParam>()
            {
                new Analytics.GameEventParam($"{item.Category} Name", item.Estate.locNameId),
                new Analytics.GameEventParam("Level", PlayerProfile.level),
                new Analytics.GameEventParam($"{item.Category} Price", priceCurrency.Amount),
                new Analytics.GameEventParam($"{item.Category} Price Type", priceCurrency.Type)
            };
            switch (item.Type)
            {
                // Only placeable equipment and decor report how many of that estate type are
                // already owned.
                case ShopItemType.Equipment:
                case ShopItemType.Decor:
                    items.Add(
                        new Analytics.GameEventParam("Already bought count", GetEquipmentsCount(item.Estate.id)));
                    break;
            }

            Analytics.GameEvent($"{item.Category} Purchase", items.ToArray());
        }
        /// <summary>
        /// The callback is cleared before cancelling, so aborting a purchase does not call the
        /// shop's preview callback with false.
        /// </summary>
        public override void CancelPurchase()
        {
            if (itemToBuy_ != null)
            {
                equipmentPreviewCallback = null;

                if (pendingEquipment != null)
                {
                    CancelEquipmentPreview();
                }

                itemToBuy_ = null;
            }
        }

        public override void RestoreOwnedItem(EstateShopItem item)
        {
        }

        protected override void Reinit()
        {
            base.Reinit();
            // Both selection and edit ids return to the sentinel after the base reinitialization.
            selectedEquipmentId_ = editingEquipmentId_ = EquipmentData.InvalidId;
        }

        /// <summary>
        /// Tears down an equipment. It leaves edit mode (which also saves), removes the equipment
        /// from the lookup and from the persisted list, saves again, clears the selection and
        /// broadcasts the removed id as a death event.
        /// </summary>
        void DestroyEquipment(int id)
        {
            if (equipmentsAutoKey.TryGetValue(editingEquipmentId, out Equipment eq))
            {
                eq.Destroy();

                if (editingEquipmentId != EquipmentData.InvalidId)
                {
                    EditEquipmentRequest(EquipmentData.InvalidId);
                }

                equipmentsAutoKey.Remove(id);
                // Every persisted entry with this id is removed.
                persistentData.Equipments.RemoveAll(eq => eq.id == id);

                ScheduleSave(Serialization.ScheduledSaveType.SaveOnThisFrame);

                SelectEquipmentRequest(EquipmentData.InvalidId);

                EventSystem.StaticEvent<Events.EquipmentDeathEvent.Delegate, int>.Send(id);
            }
        }


        /// <summary>
        /// Creates a temporary ShopMode equipment of the given estate type for placement preview.
        /// It is rejected while another preview is pending or any equipment is being edited.
        /// </summary>
        bool RequestEquipmentPreview(int equipmentType, Action<bool> OnFinishedPreview)
        {
            if (pendingEquipment != null)
            {
                Debug.LogError("There's already pending equipment!");
                return false;
            }

            if (editingEquipmentId != EquipmentData.InvalidId)
            {
                Debug.LogError("Cannot preview equipment while editing other equipment!");
                return false;
            }

            if (!DataTables.instance.estateTypes.TryGetValue(equipmentType, out var eqType))
            {
                Debug.LogErrorFormat("Unknown Estate type {0}.", equipmentType);
                return false;
            }

            // The preview data has InvalidId and the configured initial HP.
            var eqData = new EquipmentData(EquipmentData.InvalidId, eqType, default, equipmentInitialHP);

            eqData.state = EquipmentState.ShopMode;

            var eq = Binder.GetInstance<Equipment>();

            eq.Init(eqData);
            // The preview starts at the invalid room position until the player places it.
            eq.SetPlacement(new EquipmentPlacement(RoomCoordinates.InvalidPosition, 0));

            // Equipment and person selections are cleared before preview mode starts.
            SelectEquipmentRequest(EquipmentData.InvalidId);

            PersonManager.SelectCharacterRequest(PersonData.InvalidId);

            // The pending equipment and callback are stored only if the presenter accepts preview
            // mode; otherwise the instance is dropped and false is returned.
            if (presenter.EquipmentStartPreviewModeRequest(eq, OnEquipmentPreviewFinished))
            {
                pendingEquipment = eq;
                equipmentPreviewCallback = OnFinishedPreview;

                EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(eq);

                return true;
            }

            return false;
        }
        /// <summary>
        /// Same preconditions and flow as RequestEquipmentPreview, but it previews an existing
        /// equipment, used when buying the unlock of static equipment.
        /// </summary>
        bool RequestEquipmentUnlockPreview(int equipmentId, Action<bool> OnFinishedPreview)
        {
            if (pendingEquipment != null)
            {
                Debug.LogError("There's already pending equipment!");
                return false;
            }

            if (editingEquipmentId != EquipmentData.InvalidId)
            {
                Debug.LogError("Cannot preview equipment while editing other equipment!");
                return false;
            }

            if (equipmentsAutoKey.TryGetValue(equipmentId, out Equipment eq))
            {
                SelectEquipmentRequest(EquipmentData.InvalidId);

                PersonManager.SelectCharacterRequest(PersonData.InvalidId);

                if (presenter.EquipmentStartPreviewModeRequest(eq, OnEquipmentPreviewFinished))
                {
                    pendingEquipment = eq;
                    equipmentPreviewCallback = OnFinishedPreview;

                    EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(eq);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The pending equipment is cleared first, then preview mode ends and listeners get null.
        /// The stored callback, if any, is detached before it is invoked with false, so a
        /// re-entrant call cannot fire it twice.
        /// </summary>
        void CancelEquipmentPreview()
        {
            if (pendingEquipment != null)
            {
                pendingEquipment = null;
                presenter?.EquipmentEndPreviewModeRequest();

                EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(null);

                if (equipmentPreviewCallback != null)
                {
                    var temp = equipmentPreviewCallback;
                    equipmentPreviewCallback = null;
                    temp(false);
                }
            }
        }

        public override void ConfirmEquipmentFixing(int actorId)
        {
            // The given id is looked up as an equipment id, and fixing is confirmed only in the
            // BrokenHelpReceived state.
            if (equipmentsAutoKey.TryGetValue(actorId, out var eq))
            {
                if (eq.state == EquipmentState.BrokenHelpReceived)
                {
                    eq.ConfirmFixing();
                }
            }
        }


        /// <summary>
        /// Presenter callback where a null placement means the player backed out. A chosen
        /// placement is written onto the pending equipment before the shop callback gets true. The
        /// pending equipment stays set until ConfirmPurchase or CancelPurchase.
        /// </summary>
        void OnEquipmentPreviewFinished(EquipmentPlacement? placement)
        {
            if (equipmentPreviewCallback != null)
            {
                var temp = equipmentPreviewCallback;
                equipmentPreviewCallback = null;
                if (placement != null)
                {
                    pendingEquipment.SetPlacement(placement.Value);
                }

                temp(placement != null);
            }
        }

        void OnEquipmentAssemblyCompleteConfirmedEvent(Equipment equipment)
        {
            GiveStyleReward(equipment.id);
        }

        /// <summary>
        /// Style rewards are granted only for estate types with a positive style value.
        /// </summary>
        void GiveStyleReward(int id)
        {
            if (equipmentsAutoKey.TryGetValue(id, out var eq))
            {
                if (eq.estateType.style > 0)
                {
                    Rewarder.GiveReward(new StyleReward(eq.estateType.style));
                }
            }
        }
        /// <summary>
        /// Deactivating any room aborts an active preview (its callback gets false), leaves edit
        /// mode and clears the equipment selection.
        /// </summary>
        void OnRoomDeactivatedEvent(Data.Room.RoomType roomName)
        {
            if (pendingEquipment != null)
            {
                CancelEquipmentPreview();
            }

            EditEquipmentRequest(EquipmentData.InvalidId);
            SelectEquipmentRequest(EquipmentData.InvalidId);
        }
    }
}
