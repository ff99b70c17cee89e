/*
 * Pins the main camera's controller by setting its stickToPos state to true and finishes;
 * UnlockCameraStep clears the same flag.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
		public class LockCameraStep : TutorialStep
		{

				public override void OnEnter()
				{
						base.OnEnter();
						
						CameraController cameraController = Camera.main.gameObject.GetComponent<CameraController>();
						cameraController.states.stickToPos = true;
						
						Finish();
				}
		}
}
