/*
 * Declares the equipment facade: queries over the gym's equipment, selection and edit state,
 * purchase preview, repair, upgrade, sale and help from friends. The ILogic base names
 * IPresentationEquipmentManager as its partner type. Most Request methods return a bool, and the
 * two help calls return Task<bool>.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// Equipment facade (see EquipmentManagerBase): the equipment of the gym, its selection and
    /// editing, purchases, repairs and upgrades. Paired through ILogic with the equipment presenter.
    /// </summary>
    public interface IEquipmentManager : ILogic<IEquipmentManager, IPresentationEquipmentManager>
    {
        IDictionary<int, Equipment> Equipments { get; }

        bool hasSelection { get; }
        int selectedEquipmentId { get; }
        bool isInEditMode { get; }
        int editingEquipmentId { get; }
        /// <summary>
        /// This is the only property with a setter, so callers can change it directly.
        /// </summary>
        bool canEditEquip { get; set; }
        EstateShopItem ItemToBuy { get; }

        Resource repairCost { get; }
        int repairResourcesAvailable { get; }
        int maxSameEquipmentCount { get; }
        EquipmentUseHPCosts[] useHPCosts { get; }
        int initialHP { get; }
        int minHP { get; }
        int maxHP { get; }

        ISkipSettings AssemblySkipSettings { get; }
        ISkipSettings RepairSkipSettings { get; }

        bool SelectEquipmentRequest(int id);
        bool IsSelected(int equipmentActorId);
        bool IsEditableEquipment(int id);
        bool EditEquipmentRequest(int id);
        void SetEquipmentSelectionMode(bool allowSelection);
        void ConfirmAssemblyCompleteRequest(int id);
        bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx);
        bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx, ExerciseInitiator initiator);
        void SellEditedEquipment();
        void UnlockEquipmentRequest(int id);
        bool StartRepairEquipmentRequest(int id);
        ICurrency GetSellPrice(int equipmentId);
        bool UpgradeEquipment(int id, bool canSpendFitBucks);
        /// <summary>
        /// Returns the availability state and fills both out parameters with the current and next
        /// upgrade info.
        /// </summary>
        UpgradeAvailabilityState GetEquipmentUpgradeInfo(int id, out EquipmentUpgradeInfo currentUpgradeInfo,
            out EquipmentUpgradeInfo nextUpgradeInfo);

        /// <summary>
        /// These take the same arguments as IServerApi.AskForHelpAsync and ProvideHelpAsync: an
        /// equipment id, plus the friend's id for ProvideHelp.
        /// </summary>
        Task<bool> AskForHelpRequest(int equipmentId);
        Task<bool> ProvideHelp(string friendId, int equipmentId);
        void OnEquipmentFixedByFriend(EquipmentFixedMessage fixedMessage);
        void ConfirmEquipmentFixing(int actorId);

        int FindStaticEquipmentInRoom(StaticEquipmentID staticEquipmentID);
        /// <summary>
        /// Returns a nullable id, so callers must check HasValue before using it.
        /// </summary>
        StaticEquipmentID? FindAvailableLockedStaticEquipment(RoomType roomName, int estateTypeID);
        Equipment FindEquipmentById(int id);

        /// <summary>
        /// Every filter is optional, with -1, null and RoomType.Invalid as defaults. states is a
        /// params array, so it may be omitted or given inline.
        /// </summary>
        Equipment FindEquipment(int estateTypeID = -1, EstateType.Subtype? equipmentType = null,
            RoomType roomName = RoomType.Invalid, StaticEquipmentID? staticEquipmentID = null,
            params EquipmentState[] states);

        int GetEquipmentsCount(int estateTypeID = -1, EstateType.Subtype? equipmentType = null,
            RoomType roomName = RoomType.Invalid, StaticEquipmentID? staticEquipmentID = null,
            params EquipmentState[] states);

        /// <summary>
        /// A call with a single int binds to this overload, not to the filtering one above. C#
        /// prefers a candidate that needs neither default arguments nor params expansion, so
        /// GetEquipmentsCount(3) never reaches the estateTypeID filter.
        /// </summary>
        int GetEquipmentsCount(int equipmentType);
        bool IsCanBuyThis(int equipmentType);
        int SquareNeedForThis(int equipmentType);

        /// <summary>
        /// ConfirmPurchase and CancelPurchase take no item, so they act on state the manager holds
        /// after InitPreview, such as ItemToBuy.
        /// </summary>
        bool InitPreview(EstateShopItem item, Action<bool> onFinishedPreview);
        bool ConfirmPurchase();
        void CancelPurchase();
        void RestoreOwnedItem(EstateShopItem item);
    }
}
