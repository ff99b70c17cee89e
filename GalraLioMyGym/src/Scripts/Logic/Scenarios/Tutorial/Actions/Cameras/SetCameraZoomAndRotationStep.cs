/*
 * Tutorial step that animates the camera to zoom and rotation values taken from the FSM, using an
 * interruptable movement, and finishes when the tween completes.
 */
using DG.Tweening;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.CameraHelpers;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Cameras
{
   public class SetCameraZoomAndRotationStep : TutorialStep
   {
      public FsmFloat Zoom;
      public FsmFloat Rotation;

      public override void OnEnter()
      {
         base.OnEnter();
		 
		 var cameraController = CameraController.instance;
		 var tween = cameraController.Animate(new CameraMovement()
		 {
			 Zoom = Zoom.Value,
			 Rotation = Rotation.Value,
			 Interruptable = true
		 });

		 // With no tween returned there is nothing to wait on, so the step finishes right away.
		 if(tween == null)
		 {
			 Finish();
			 return;
		 }
		  
		 // Otherwise the step completes from the tween's onComplete callback.
		 tween.onComplete += Finish;
      }
   }
}
