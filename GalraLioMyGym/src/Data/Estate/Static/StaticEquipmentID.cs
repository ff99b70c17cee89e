using System;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Data.Estate.Static
{
    /// <summary>
    /// Names a piece of equipment that is part of a room's scene (not bought): its room and its
    /// object name there.
    /// </summary>
    [Serializable]
    public struct StaticEquipmentID : IEquatable<StaticEquipmentID>
    {
        public RoomType roomName;
        public string name;

        public StaticEquipmentID(RoomType roomName, string name)
        {
            this.roomName = roomName;
            this.name = name;
        }

        public bool Equals(StaticEquipmentID other) => roomName == other.roomName && name == other.name;
        public override bool Equals(object obj) => obj is StaticEquipmentID other && Equals(other);
        public override int GetHashCode() => ((int)roomName * 397) ^ (name?.GetHashCode() ?? 0);
        public static bool operator ==(StaticEquipmentID a, StaticEquipmentID b) => a.Equals(b);
        public static bool operator !=(StaticEquipmentID a, StaticEquipmentID b) => !a.Equals(b);
        public override string ToString() => $"{roomName}/{name}";
    }

    /// <summary>How a piece of scene equipment is set up in its scene.</summary>
    public struct StaticEquipmentInfo
    {
        public int estateType;
        public EquipmentPlacement placement;
        public int showAtLevel;
        public bool initiallyLocked;
        public bool isEditable;

        public StaticEquipmentInfo(int estateType, EquipmentPlacement placement, int showAtLevel, bool initiallyLocked, bool editable)
        {
            this.estateType = estateType;
            this.placement = placement;
            this.showAtLevel = showAtLevel;
            this.initiallyLocked = initiallyLocked;
            isEditable = editable;
        }
    }
}
