using System;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Estate
{
    /// <summary>
    /// Saved state of one placed piece of equipment or decor: its type, room and place, its
    /// state (assembly, use, breakage), its health and its upgrade level. Equipment that belongs
    /// to a room's scene ("static") also keeps the scene object it stands for.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EquipmentData
    {
        public const int InvalidId = -1;

        /// <summary>Health points of new equipment, and the range a repair restores.</summary>
        public const int equipmentDefaultInitialHP = 100;
        public const int equipmentDefaultMinHP = 100;
        public const int equipmentDefaultMaxHP = 100;

        [JsonProperty] public int id = InvalidId;
        [JsonProperty] public EstateType estateType;
        [JsonProperty] public RoomType roomName;
        [JsonProperty] public EquipmentPlacement placement = EquipmentPlacement.Invalid;
        [JsonProperty] public EquipmentState state = EquipmentState.Idle;
        [JsonProperty] public int occupantCharacterId = PersonData.InvalidId;
        [JsonProperty] public float assemblyTotalTime;
        [JsonProperty] public DateTime assemblyEndTime = DateTime.MinValue;
        [JsonProperty] public int health;
        [JsonProperty] public int upgradeLevel;

        [JsonProperty] public bool isStatic;
        [JsonProperty] public StaticEquipmentID staticEquipmentId;
        [JsonProperty] public bool editable = true;

        public EquipmentData(int id, EstateType estateType, RoomType roomName, int initialHP)
        {
            this.id = id;
            this.estateType = estateType;
            this.roomName = roomName;
            health = initialHP;
        }

        /// <summary>Equipment standing in a room's scene: placed and possibly locked by the scene setup.</summary>
        public EquipmentData(int id, EstateType estateType, StaticEquipmentID staticEquipmentId, StaticEquipmentInfo staticInfo)
            : this(id, estateType, staticEquipmentId.roomName, equipmentDefaultInitialHP)
        {
            isStatic = true;
            this.staticEquipmentId = staticEquipmentId;
            placement = staticInfo.placement;
            editable = staticInfo.isEditable;
            state = staticInfo.initiallyLocked ? EquipmentState.Locked : EquipmentState.Idle;
        }

        [JsonConstructor]
        protected EquipmentData()
        {
        }

        /// <summary>Object name in the room's scene, null for bought equipment; setting null turns scene equipment into ordinary equipment.</summary>
        public string staticEquipmentName
        {
            get => isStatic ? staticEquipmentId.name : null;
            set
            {
                isStatic = value != null;
                staticEquipmentId = isStatic ? new StaticEquipmentID(roomName, value) : default;
            }
        }

        public bool isOccupied => occupantCharacterId != PersonData.InvalidId;

        public bool isBroken =>
            state == EquipmentState.Broken || state == EquipmentState.BrokenHelpRequested || state == EquipmentState.BrokenHelpReceived;

        public bool isRepairing => state == EquipmentState.Repairing;

        /// <summary>Bought and still being delivered (assembled), or waiting for the player's tap after that.</summary>
        public bool isInDelivery => state == EquipmentState.Assembling || state == EquipmentState.AssemblyComplete;

        public bool isLocked => state == EquipmentState.Locked;

        /// <summary>Standing in the room and in working order, whether or not someone uses it now.</summary>
        public bool isPotentiallyAvailableForUse =>
            state == EquipmentState.Idle || state == EquipmentState.WorkPending || state == EquipmentState.Working || state == EquipmentState.Waiting;

        /// <summary>Free for a new client right now.</summary>
        public bool isUsable => state == EquipmentState.Idle && !isOccupied;

        public bool isSelectable => state != EquipmentState.ShopMode;

        public bool isEditable => (!isStatic || editable) && !isOccupied && state != EquipmentState.Locked;

        public bool canSellOrStore => !isStatic && !isOccupied && (state == EquipmentState.Idle || isBroken);

        /// <summary>Counts for the room's style once it stands in the room.</summary>
        public bool affectsStyle => state != EquipmentState.ShopMode && !isLocked && !isInDelivery;
    }
}
