/*
 * Defines the int-keyed actor for placed equipment. It exposes its floor and wall footprint in
 * room coordinates, its placement and the result of that placement, its edit, repair and unlock
 * modes, and the navigation points characters use to approach, use and leave it.
 * StartUsingEquipment takes the character's transform and an exercise tier and returns a
 * navigation point, and StopUsingEquipment ends that use. Placement changes are published with the
 * equipment id.
 */
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    public delegate void EquipmentActorPlacementUpdated(int id, EquipmentPlacement placement);

    /// <summary>
    /// An equipment item placed in a room, as the equipment presenter drives it: placement,
    /// edit and repair modes and the navigation points characters use it from.
    /// </summary>
    public interface IEquipmentActor : IActor<int>
    {
        event EquipmentActorPlacementUpdated onEquipmentActorPlacementUpdated;
        IEquipmentInfo equipmentInfo { get; }
        RoomCoordinates orientedSize { get; }
        RoomCoordinates wallPositionWithMargin { get; }
        RoomCoordinates orientedWallSizeWithMargin { get; }
        Vector3 shiftRotated { get; }
        bool useDragThreshold { get; set; }
        void UpdateAvailability();
        /// <summary>
        /// These two properties are write-only, so callers can set the animation index and speed
        /// but cannot read them back.
        /// </summary>
        int selectedEquipmentAnimation { set; }
        float animationSpeed { set; }
        EquipmentPlacement placement { get; }
        RoomCoordinates size { get; }
        RoomCoordinates wallSize { get; }
        RoomCoordinates wallSizeWithMargin { get; }
        bool occupiesFloorSpace { get; }
        bool wallMounted { get; }
        Vector3 shift { get; }
        int estateType { get; }
        PlacementResult placementState { get; }
        EquipmentActorDragEvent dragEvent { get; }
        int layer { get; set; }
        string name { get; }
        bool initiallyLocked { get; }
        bool editable { get; }
        bool selectable { get; }
        int showAtLevel { get; }
        SkinnedMeshRenderer skinnedMeshRenderer { get; }
        void Init(IEquipmentActorSharedDataProvider sharedDataProvider, int id, IEquipmentInfo equipmentInfo, RoomConductor roomConductor, DisplayMode displayMode, GameObject genericDeliveryImpostorPrefab, GameObject genericRepairOrLockedMarkerPrefab, EquipmentActorSettings actorSettings);
        void SetPlacement(EquipmentPlacement newPlacement);
        void ResetPlacement();
        void SetEditMode(bool editMode, bool editThisObject);
        NavigationPoint StartUsingEquipment(Transform characterTransform, int exerciseTier);
        void StopUsingEquipment();
        void SetRepairMode(bool repair);
        void StartedUnlocking();
        void SetWrongPlacementHighlight(float resetTime);
        /// <summary>
        /// The navigation queries each take an origin and an area mask. The approaching query also
        /// filters by exercise tier, and the generic query filters by a name prefix.
        /// </summary>
        NavigationPoint GetLeavingPoint(Vector3 fromPosition, int areaMask);
        NavigationPoint GetClosestApproachingPoint(Vector3 fromPosition, int areaMask, int exerciseTier);
        NavigationPoint GetClosestNavigationPoint(Vector3 fromPosition, int areaMask, string namePrefix);
        /// <summary>
        /// Unlike the other queries, this one returns a nullable point, so callers must handle the
        /// case where there is none.
        /// </summary>
        NavigationPoint? GetLastClosestApproachingPoint();
    }
}
