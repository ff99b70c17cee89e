using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
	/// <summary>
	/// Переместить камеру к указанным координатам.
	/// </summary>
	public class MoveCameraToTransformStep : TutorialStep
	{
		/// <summary>
		/// Цель перемещения камеры.
		/// </summary>
		public FsmGameObject goal;

		/// <summary>
		/// "Перемещение завершено".
		/// </summary>
		public FsmEvent FinishEvent;

		/// <summary>
		/// Зум камеры.
		/// </summary>
		public FsmFloat Zoom;

		/// <summary>
		/// Повернуть ли камеру.
		/// </summary>
		public FsmFloat Rotation;

		/// <summary>
		/// The finish event is sent from the camera completion callback, not from Finish.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();

			// A world position provider takes priority over the transform position.
			Vector3 pos = goal.Value.GetComponent<IWorldPositionProvider>()?.GetWorldPosition() ?? goal.Value.transform.position;
			// The target is flattened to y = 0, so only x and z steer the camera.
			pos = new Vector3(pos.x, 0, pos.z);

			CameraMovement cameraMovement = new CameraMovement
			{
				Position = pos,
				OnComplete = (result) => Fsm.Event(FinishEvent)
			};
			// An unset Zoom or Rotation leaves that value of the movement at its default.
			if (!Zoom.IsNone)
			{
				cameraMovement.Zoom = Zoom.Value;
			}
			if (!Rotation.IsNone)
			{
				cameraMovement.Rotation = Rotation.Value;
			}
			// This move ignores any old callback, and it animates with the second argument set to
			// true, unlike MoveCameraToPointStep.
			cameraMovement.IgnoreOldCallback = true;
			CameraController.instance.Animate(cameraMovement, true);
		}
	}
}
