/*
 * Looks up the SportClub room's name and has the scene's RoomsPresenterGame show the gym unlock
 * message. The message uses localized header and body texts and the room's expand cost, and the
 * step finishes at once.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
	/// <summary>
	/// "Показать окно разблокировки бас-команаты".
	/// </summary>
	public class ShowSportClubUnlockWindowStep : TutorialStep
    {
        [Inject]
        public IRoomManager RoomManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            var roomName = this.RoomManager.GetRoomNameOfType(RoomType.SportClub);
            // The body key is built from the room name; for example, a name "X" gives
            // "unlockXAvailableMessage".
            UnityEngine.Object.FindObjectOfType<Presentation.Facades.RoomsPresenterGame>().ShowGymUnlockMessage(Loc.Get("unlockSportClubHeader"), Loc.Get(string.Format("unlock{0}AvailableMessage", roomName)), RoomType.SportClub, this.RoomManager.Get<SportClubRoom>().GetExpandCost());
            this.Finish();
        }
    }
}
