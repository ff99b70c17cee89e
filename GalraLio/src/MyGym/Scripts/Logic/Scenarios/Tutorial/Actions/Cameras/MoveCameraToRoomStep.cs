/*
 * Moves the camera to the room of the chosen RoomType and sends FinishEvent when the move's
 * callback runs; if that room is already the active one, it finishes at once without moving.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
		public class MoveCameraToRoomStep : TutorialStep
		{
				[Inject]
				public IRoomManager RoomManager { get; set; }

				public RoomType RoomType;
				public FsmEvent FinishEvent;
				public bool UseTransform;

				public override void OnEnter()
				{
						base.OnEnter();

						string roomName = RoomManager.GetRoomNameOfType(RoomType);

						if (Presenter.clubInteractionProvider.activeRoomName == roomName)
						{
								Finish();
								return;
						}

						View.Rooms.IRoomView room = Presenter.clubInteractionProvider.GetRoom(roomName);
						// Aims at the first world-position provider under the room's parent if one
						// exists, otherwise at the room object itself.
						var overheadUiPos = room.roomObject.transform.parent.GetComponentInChildren<IWorldPositionProvider>()?.GetWorldPosition();
						Vector3 position = overheadUiPos.HasValue ? overheadUiPos.Value : room.roomObject.transform.position;

						// UseTransform always aims at the room object, ignoring the provider.
						if (UseTransform)
						{
							position = room.roomObject.transform.position;
						}

						CameraController.instance.AutoMoveTo(position.x, position.z, (result) =>
						{
								Fsm.Event(FinishEvent);
						}, false);
				}
		}
}
