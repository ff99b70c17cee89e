/*
 * Declares the room view contract and the delegates it raises. The view asks its presenter through
 * events: the transition check and prepare-to-expand requests return a bool answer, while the
 * unlock, expand, activate and deactivate requests only notify. Floor pointer events forward
 * Unity's PointerEventData tagged with the room type. The presenter in turn calls the view to
 * resize it after an expand, set the expand icon state, run transitions and query zones, floor
 * coordinates and free equipment space.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Rooms
{
    /// <summary>
    /// With several subscribers, a multicast delegate returns only the last handler's answer, so
    /// these bool requests are meant to have a single handler.
    /// </summary>
    public delegate bool TransitionToRoomCheckRequest(RoomType roomType);

    public delegate void RoomUnlockRequest(RoomType roomType, int desiredExpandLevel);

    public delegate bool PrepareToExpandRequest(RoomType roomType);

    public delegate void StartExpandRequest(RoomType roomType, int blockIndex);

    public delegate void DeactivateRoomRequest(RoomType roomType);

    public delegate void ActivateRoomRequest(RoomType roomType);

    public delegate void FloorPointerClickEvent(PointerEventData eventData, RoomType roomType);

    public delegate void FloorPointerDownEvent(PointerEventData eventData, RoomType roomType);

    public delegate void FloorPointerUpEvent(PointerEventData eventData, RoomType roomType);

    /// <summary>
    /// Carries the reason and an onConfirm action for the handler to invoke.
    /// </summary>
    public delegate void OnCannotExpandEvent(RoomType roomType, CannotExpandReason reason, Action onConfirm);

    /// <summary>
    /// What the expand icon of a room shows.
    /// </summary>
    public enum ExpandAvailabilityState
    {
        /// <summary>
        /// None is the enum's zero value, so an unset state reads as None.
        /// </summary>
        None,
        ExpandAvailable,
        ExpandPending,
        ExpandComplete,
    }

    /// <summary>
    /// A room on screen as the presenters see it: its objects and zones, its expand and unlock
    /// requests and the pointer events on its floor.
    /// </summary>
    public interface IRoomView
    {
        event RoomDeactivatedEvent onRoomDeactivatedEvent;
        event RoomActivatedEvent onRoomActivatedEvent;
        event TransitionToRoomCheckRequest transitionToRoomCheckRequest;
        event RoomUnlockRequest roomUnlockRequest;
        event PrepareToExpandRequest prepareToExpandRequest;
        event StartExpandRequest startExpandRequest;
        event DeactivateRoomRequest deactivateRoomRequest;
        event ActivateRoomRequest activateRoomRequest;
        event FloorPointerClickEvent floorPointerClickEvent;
        event FloorPointerDownEvent floorPointerDownEvent;
        event FloorPointerUpEvent floorPointerUpEvent;
        event OnCannotExpandEvent onCannotExpand;

        bool IsReady { get; }
        bool IsActivated { get; }
        RoomConductor RoomConductor { get; }
        string RoomName { get; }
        GameObject ViewObject { get; }
        GameObject RoomObject { get; }
        DisplayMode ActorsDisplayMode { get; }
        Vector3 HomeFocusPosition { get; }
        IRoomActivator Activator { get; }
        BlockGridRoom.IFloorBuilder FloorPainter { get; }
        BlockGridRoom.Walls.IOuterWallsBuilder WallsBuilder { get; }

        void Init(RoomsPresenterBase roomsPresenterPresenter);
        /// <summary>
        /// Takes the new expand level, the new size and the list of unlocked blocks in one call.
        /// </summary>
        void SetNewSize(int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks, bool animate);
        void StartExpand();
        bool CheckForExpandStart(int blockIndex);
        void ExpandEnded();
        void SetExpandAvailableState(ExpandAvailabilityState state, ITimedProcess timedProcess);
        void TransitionToUnlockedRoom();
        /// <summary>
        /// One overload reports the end of the transition through an Action&lt;bool&gt;, and the
        /// other takes no callback.
        /// </summary>
        void StartTransitionToRoom(Action<bool> onComplete);
        void StartTransitionToRoom();
        /// <summary>
        /// The zone queries return a bool and hand their results back through out parameters. The
        /// third overload also gives a rotation.
        /// </summary>
        bool GetZoneCenter(string zoneName, out Vector3 position);
        bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position);
        bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation);
        bool HasZone(string destinationZoneName);
        /// <summary>
        /// Takes the equipment actor itself, so its size and wall data are available to the search.
        /// </summary>
        EquipmentPlacement FindFreeSpaceForEquipment(IEquipmentActor actor, FindPlacementOptions placementOptions);
        void ShowLockedView(string message);
        RoomCoordinates GetFloorCoordinates(Vector3 worldPoint);
        RoomCoordinates GetBlockIndex(RoomCoordinates coords);
        int GetRoomZonesCount(string zoneNamePrefix);
    }
}
