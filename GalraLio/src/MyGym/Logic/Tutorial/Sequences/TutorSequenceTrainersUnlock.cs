/*
 * Introduces trainers once the trainers feature reports that it can be used. Init finds the scene
 * object named HeadQuarters and fails if it is absent, so every step can use the cached object.
 * The steps rotate, zoom and fly the camera to the headquarters and lock it. They then highlight
 * the building until the headquarters window is visible, and finally point at its trainers button
 * until the trainers window is visible. The trainersNew flag is set on the headquarters window in
 * the second step and cleared when the trainers window opens; CompleteSequence unlocks the camera.
 */
using static GalraLio.MyGym.Data.Loc;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
   public class TutorSequenceTrainersUnlock : TutorSequenceBase
   {
      public override string ID => "TutorSequenceTrainersUnlock";
      /// <summary>
      /// Only the CanUse result counts; any other result type means the sequence is not needed.
      /// </summary>
      public override bool IsNeeded => LogicTrainers.CanUseMyFeature.type == CanUseFeatureResult.ResultType.CanUse;
      public override bool IsRepeatable => false;
      public override bool NeedBlockGameSave => false;
      public override bool NeedBlockHUD => true;

      // injection --------------------------------------------------------------------------------
      [Inject]
      public LogicTrainers LogicTrainers { get; set; }

      // fields -----------------------------------------------------------------------------------
      private UnityEvent cameraMovementComplete = new UnityEvent();
      /// <summary>
      /// Found once in Init and reused by every provider lambda, unlike lookups by name at each
      /// call.
      /// </summary>
      private GameObject headquartersGameObject;

      // public -----------------------------------------------------------------------------------
      public override bool Init()
      {
         if (!base.Init())
            return false;

         headquartersGameObject = GameObject.Find("HeadQuarters");
         if (headquartersGameObject == null)
            return false;

         return true;
      }

      public override void Start()
      {
         AddStep()
            .DebugName("Move camera")
            .RotateCamera(() => -45)
            .ZoomCamera(() => 0.65f)
            .MoveCamera(() => headquartersGameObject.GetComponent<IWorldPositionProvider>(), true,
                        result => {cameraMovementComplete.Invoke();})
            .Until(cameraMovementComplete)
            .DoAtFinish(() =>
            {
               // Runs when cameraMovementComplete ends the step, so the camera is locked only
               // after the flight has finished.
               Presenter.LockCamera(true);
               Presenter.ShowBlockRect(false);
            });

         AddStep()
            .DebugName("Open HQ window")
            .Delay(1f)
            .Do(() => { Presenter.gui.hq.trainersNew = true; })
            .ShowOverheadArrowAt(() => headquartersGameObject.GetComponent<IWorldPositionProvider>())
            .ShowRect(() => headquartersGameObject.GetComponent<IWorldPositionProvider>(), new Vector2(375, 425),
                      new Vector2(0f, -300f), true)
            .ShowTutorialMessage(Get("trainersUnlockMessage"))
            .Until(() => Presenter.gui.hq.isVisible);

         AddStep()
            .DebugName("Wait to Open Trainers Tab")
            .ShowOverheadArrowAt(() => Presenter.gui.hq.trainersButton.transform)
            .ShowRect(() => Presenter.gui.hq.trainersButton.GetComponent<RectTransform>(), false)
            .ShowTutorialMessage(Get("trainersCtrlHere"), false)
            .Until(() => Presenter.gui.trainers.isVisible)
            .DoAtFinish(() => { Presenter.gui.hq.trainersNew = false; });

         base.Start();
      }

      protected override void CompleteSequence()
      {
         // The camera was locked at the end of the first step; unlocking here covers any
         // completion that goes through this method.
         Presenter.LockCamera(false);
         base.CompleteSequence();
      }
   }
}
