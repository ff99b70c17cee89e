/*
 * Snaps the camera controller's object to X and Z at once, keeping its current height, then
 * finishes with no animated move.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
    public class QuicMoveCameraStep : TutorialStep
    {
			public FsmFloat X;
			public FsmFloat Z;

			public override void OnEnter()
			{
				base.OnEnter();
				CameraController cameraController = CameraController.instance;
				GameObject cameraGO = cameraController.gameObject;
				cameraGO.transform.position = new Vector3(X.Value, cameraGO.transform.position.y, Z.Value);
				Finish();
			}
		}
}
