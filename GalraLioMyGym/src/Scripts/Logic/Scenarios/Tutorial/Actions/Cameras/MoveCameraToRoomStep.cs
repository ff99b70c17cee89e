/*
 * Tutorial step that moves the camera to the room of the configured type, with optional zoom and
 * rotation, then raises FinishEvent on the FSM.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
	public class MoveCameraToRoomStep : TutorialStep
	{
		public RoomType RoomType;
		public FsmEvent FinishEvent;
		public FsmFloat Zoom;
		public FsmFloat Rotation;
		public bool UseTransform;
		
		[Inject]
		public IRoomManager RoomManager { get; set; }

		public override void OnEnter()
		{
			base.OnEnter();
			var type = RoomType.ToString();
			//camera is alredy setup to actual room state
			if (Presenter.clubInteractionProvider.activeRoomName == type)
			{
				// When that room is already the active one, no movement is made: the event fires
				// and the step finishes at once.
				Fsm.Event(FinishEvent);
				Finish();
			}
			else
			{
				// On this path FinishEvent is raised only from the movement's completion callback,
				// and Finish is not called.
				var room = Presenter.clubInteractionProvider.GetRoom(type);
				// The target is the world position from an IWorldPositionProvider under the room
				// object's parent, falling back to the room object's own position when there is
				// none.
				var movement = new CameraMovement
				{
					Position = room.RoomObject.transform.parent.GetComponentInChildren<IWorldPositionProvider>()?.GetWorldPosition() ?? room.RoomObject.transform.position,
					OnComplete = result => Fsm.Event(FinishEvent)
				};
				// UseTransform replaces the provider position with the room object's transform
				// position.
				if (UseTransform)
				{
					movement.Position = room.RoomObject.transform.position;
				}
				
				// Zoom and rotation are applied only when set on the FSM; unset values stay at the
				// movement's defaults.
				if (!Zoom.IsNone)
				{
					movement.Zoom = Zoom.Value;
				}

				if (!Rotation.IsNone)
				{
					movement.Rotation = Rotation.Value;
				}
				
				Debug.Log($"starting {movement.GetHashCode()}");
				CameraController.instance.Animate(movement);
			}
		}
	}
}
