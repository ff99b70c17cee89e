/*
 * Copies the camera's current zoom and rotation angle into the Zoom and Rotation FSM variables,
 * where SetCameraZoomAndRotationStep can read them back, then finishes.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
    public class SaveCameraZoomAndRotationStep : TutorialStep
    {
			public FsmFloat Zoom;
			public FsmFloat Rotation;

			public override void OnEnter()
			{
				base.OnEnter();
				CameraController cameraController = CameraController.instance;
				
				Zoom.Value = cameraController.CurrentZoomValue;
				Rotation.Value = cameraController.cameraRotation.rotationAngle;
				
				Finish();
			}
		}
}
