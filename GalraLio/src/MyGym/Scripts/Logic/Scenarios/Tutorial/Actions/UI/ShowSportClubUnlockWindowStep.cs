/*
 * Opens the sport club unlock message through the scene's PresentationClubGame and then finishes.
 * The message gets a localized header, a localized text, the sport club room name and that room's
 * expand cost.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
    public class ShowSportClubUnlockWindowStep : TutorialStep
    {
        [Inject]
        public IRoomManager RoomManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            string roomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
            // The message key embeds the room name. For example, a room name of X gives the key
            // unlockXAvailableMessage.
            MonoBehaviour.FindObjectOfType<PresentationClubGame>().ShowGymUnlockMessage(Loc.Get("unlockSportClubHeader"),
                Loc.Get($"unlock{roomName}AvailableMessage"), 
                RoomManager.GetRoomNameOfType(RoomType.SportClub), 
                RoomManager.GetExpandCost(RoomManager.GetRoomNameOfType(RoomType.SportClub)));
            Finish();
        }
    }
}
