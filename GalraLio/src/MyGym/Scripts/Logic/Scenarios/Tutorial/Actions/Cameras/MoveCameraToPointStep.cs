/*
 * Starts an automatic camera move to X and Z and, instead of finishing, sends FinishEvent to the
 * FSM when the move's callback runs.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
		public class MoveCameraToPointStep : TutorialStep
		{
				public FsmFloat X;
				public FsmFloat Z;
				public FsmEvent FinishEvent;

				public override void OnEnter()
				{
						base.OnEnter();

						CameraController.instance.AutoMoveTo(X.Value, Z.Value, (result) =>
						{
								Fsm.Event(FinishEvent);
						}, false);
				}
		}
}
