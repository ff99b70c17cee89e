/*
 * Calls the controller's automatic zoom and rotation with Zoom and Rotation, then finishes in the
 * same call without a completion callback.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
		public class SetCameraZoomAndRotationStep : TutorialStep
		{
				public FsmFloat Zoom;
				public FsmFloat Rotation;

				public override void OnEnter()
				{
						base.OnEnter();

						CameraController cameraController = CameraController.instance;

						cameraController.AutoZoomTo(Zoom.Value);
						cameraController.AutoRotateTo(Rotation.Value);
						
						Finish();
				}
		}
}
