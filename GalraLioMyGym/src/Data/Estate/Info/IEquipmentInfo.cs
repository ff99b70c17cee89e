using System;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Data.Estate.Info
{
    /// <summary>What the views and other systems may read of a placed piece of equipment.</summary>
    public interface IEquipmentInfo
    {
        int id { get; }
        EstateType estateType { get; }
        EquipmentPlacement placement { get; }
        EquipmentState state { get; }
        RoomType roomName { get; }
        string staticEquipmentName { get; }
        StaticEquipmentID staticEquipmentId { get; }
        int occupantCharacterId { get; }
        float assemblyTotalTime { get; }
        DateTime assemblyEndTime { get; }
        int health { get; }
        int upgradeLevel { get; }

        bool isOccupied { get; }
        bool isUsable { get; }
        bool isPotentiallyAvailableForUse { get; }
        bool isSelectable { get; }
        bool isEditable { get; }
        bool canSellOrStore { get; }
        bool isStatic { get; }
        bool isBroken { get; }
        bool isRepairing { get; }
        bool isInDelivery { get; }
        bool affectsStyle { get; }
        bool isLocked { get; }
        bool meetsLevelRequirement { get; }

        /// <summary>The last repair made by a friend, not yet shown to the player.</summary>
        EquipmentFixedMessage LatestFixedMessage { get; set; }

        /// <summary>The running assembly or repair that can be skipped, or null.</summary>
        ISkippable Skippable { get; }
    }
}
