/*
 * Releases the main camera's controller by setting stickToPos to false, undoing LockCameraStep,
 * then finishes.
 */
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
		public class UnlockCameraStep : TutorialStep
		{

				public override void OnEnter()
				{
						base.OnEnter();
						
						CameraController cameraController = Camera.main.gameObject.GetComponent<CameraController>();
						cameraController.states.stickToPos = false;
						
						Finish();
				}
		}
}
