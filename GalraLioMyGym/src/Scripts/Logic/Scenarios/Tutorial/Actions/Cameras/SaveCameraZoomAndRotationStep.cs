/*
 * Tutorial step that copies the camera's current zoom and rotation into FSM floats and finishes,
 * so a later SetCameraZoomAndRotationStep can restore them.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;


namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
	public class SaveCameraZoomAndRotationStep : TutorialStep
	{
		public FsmFloat Zoom;
		public FsmFloat Rotation;

		public override void OnEnter()
		{
			base.OnEnter();
			
			Zoom.Value = CameraController.instance.CurrentZoomValue;
			Rotation.Value = CameraController.instance.RotationAngle;
			
			Finish();
		}
	}
}
