/*
 * Demo variant of the room presenter that adds transition checks and back-button handling. Start
 * hooks a transition check on every room and registers a one-shot back-button handler; that
 * handler hides the whole HUD and dispatches RestoreMyGym. OnDestroy removes the check handler
 * from every room.
 */
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.Club;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Presentation.Facades {
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Club Demo")]
    [DisallowMultipleComponent]
    public class RoomsPresenterDemo : RoomsPresenterBase {
        [Inject]
        public BackButtonClicked BackButtonClicked { get; set; }
        [Inject]
        public RestoreMyGym RestoreMyGym { get; set; }
        
        protected override void Start()
        {
            base.Start();
            foreach (var room in rooms.Values)
                room.transitionToRoomCheckRequest += OnTransitionToRoomCheckRequest;
            
            // AddOnce runs the listener for a single dispatch only.
            BackButtonClicked.AddOnce(() =>
            {
                gui.hud.ShowAll(false);
                RestoreMyGym.Dispatch();
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var room in rooms.Values)
                room.transitionToRoomCheckRequest -= OnTransitionToRoomCheckRequest;
        }
        
        /// <summary>
        /// Unknown rooms are refused. For DecorationOutside, a negative next expand level also
        /// refuses, and otherwise the player's level must reach the next expand level; for example,
        /// next level 3 against player level 2 refuses. Other known room types are allowed.
        /// </summary>
        bool OnTransitionToRoomCheckRequest(RoomType roomName)
        {
            // already expanded rooms are always reachable
            if (logic.Get(roomName).ExpandLevel > 0)
                return true;
            if (rooms.TryGetValue(roomName.ToString(), out var roomView))
            {
                if (roomView.RoomConductor.RoomSetupDataInfo.roomType == RoomType.DecorationOutside)
                {
                    var expandLevel = logic.Get(roomName).GetNextExpandLevel();
                    if (expandLevel < 0) 
                        return false;
                    return playerProfileInteractionProvider.level >= expandLevel;
                }
                return true;
            }
            return false;
        }
    }
}
