/*
 * Declares the logic facade for rooms: lookup by type or by class, the active room and capacity,
 * activation and deactivation, transit, and the queues that persons wait in. Most calls name rooms
 * by RoomType, but the queue counts take a string name, and GetRoomNameOfType gives that string
 * for a type. Events report activation, deactivation, changes in expansion availability and
 * completed unlocks.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rooms.Facade
{
    public delegate void RoomDeactivatedEvent(RoomType roomName);

    public delegate void RoomActivatedEvent(RoomType roomName);

    public delegate void RoomsExpandAvailabilityUpdatedEvent();

    public interface IRoomManager : ILogic<IRoomManager, IPresentationClub>
    {
        event RoomDeactivatedEvent onRoomDeactivatedEvent;
        event RoomActivatedEvent onRoomActivatedEvent;
        event RoomsExpandAvailabilityUpdatedEvent onRoomsExpandAvailabilityUpdatedEvent;

        event System.Action<RoomType> OnRoomUnlockComplete;

        Room ActiveRoom { get; }
        RoomCapacity RoomCapacity { get; }
        /// <summary>
        /// Returns Room, not T, so callers still cast to the subtype.
        /// </summary>
        Room Get<T>() where T : Room;
        Room Get(RoomType type);
        IRoomView GetView(RoomType type);

        IEnumerable<Room> AllRooms { get; }
        
        string GetRoomNameOfType(RoomType roomType);

        void DeactivateRoomRequest(RoomType type);
        void ActivateRoom(RoomType type);
        void AllowRoomsActivation(bool allow);

        ISkipSettings UnlockOrExpandSkipSettings { get; }

        void TryTransitTo(RoomType roomName);

        void StartQueuesFilling();

        int GetQueueIndex(Person person);

        /// <summary>
        /// Results come back through two out parameters as well as the bool return.
        /// </summary>
        bool GetPersonQueueCandidateZoneName(Person person, int queueIndex, out string queueZoneName, out bool run);

        int GetNumberOfPersonsInQueue(string roomName);
        /// <summary>
        /// autoFillLimit is true when omitted.
        /// </summary>
        int GetRoomCurrentQueueMaxPlaces(string roomName, bool autoFillLimit = true);
    }
}
