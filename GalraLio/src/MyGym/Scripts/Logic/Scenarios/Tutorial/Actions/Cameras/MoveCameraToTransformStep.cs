/*
 * Moves the camera to the goal object and sends FinishEvent once the move's callback runs.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
		public class MoveCameraToTransformStep : TutorialStep
		{
				public FsmGameObject goal;
				public FsmEvent FinishEvent;

				public override void OnEnter()
				{
						base.OnEnter();
						
						Vector3 position;
						// Prefers a world-position provider on the goal itself, otherwise uses its
						// transform; only X and Z are passed on.
						var overheadPos = goal.Value.GetComponent<IWorldPositionProvider>()?.GetWorldPosition();
						position = overheadPos.HasValue ? overheadPos.Value : goal.Value.transform.position;

						CameraController.instance.AutoMoveTo(position.x, position.z, (result) =>
						{
								Fsm.Event(FinishEvent);
						}, false);
				}
		}
}
