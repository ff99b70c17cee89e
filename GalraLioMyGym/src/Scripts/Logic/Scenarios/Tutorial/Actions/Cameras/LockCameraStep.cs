/*
 * Two tutorial steps set or clear the ManualInputForbidden flag on the main camera's controller
 * and finish at once. A lock therefore lasts until a later unlock step runs.
 */
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
	public class LockCameraStep : TutorialStep
	{
		public override void OnEnter()
		{
			base.OnEnter();
			var controller = Camera.main.gameObject.GetComponent<CameraController>();
			Debug.Log("Locking camera!");
			controller.states.ManualInputForbidden = true;
			Finish();
		}
	}
	
	public class UnlockCameraStep : TutorialStep
	{
		public override void OnEnter()
		{
			base.OnEnter();
			var controller = Camera.main.gameObject.GetComponent<CameraController>();
			controller.states.ManualInputForbidden = false;
			Finish();
		}
	}
}
