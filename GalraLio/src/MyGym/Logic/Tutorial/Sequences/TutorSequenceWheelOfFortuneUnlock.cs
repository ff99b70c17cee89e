/*
 * Shows the player the wheel of fortune once it is available. Init needs the scene object named
 * WheelOfFortuneBase and fails without it. Start queues three steps. The first swings the camera
 * onto that object. The second shows the unlock message with an arrow. The third highlights the
 * object until the wheel of fortune window is visible.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceWheelOfFortuneUnlock : TutorSequenceBase
	{
		private GameObject wheelOfFortuneBaseGameObject;
		
		[Inject]
		public LogicWheelOfFortune LogicWheelOfFortune { get; set; }
		
		/// <summary>
		/// Raised by the completion callback of MoveCamera; it ends the first step.
		/// </summary>
		private readonly UnityEvent cameraMovementComplete = new UnityEvent();
		
		public override string ID => "TutorSequenceWheelOfFortuneUnlock";
		public override bool IsNeeded => LogicWheelOfFortune.IsAvailable;
		public override bool IsRepeatable => false;
		public override bool NeedBlockGameSave => false;
		public override bool NeedBlockHUD => false;

		public override bool Init()
		{
			if (!base.Init()) return false;
			wheelOfFortuneBaseGameObject = GameObject.Find("WheelOfFortuneBase");
			return wheelOfFortuneBaseGameObject != null;
		}

		public override void Start()
		{
			// Rotation to -45 and zoom to 0.8 are requested with false, and the move with true;
			// only the move reports completion.
			AddStep().DebugName("camera go")
				.ShowBlockRect(false)
				.RotateCamera(() => -45.0f, false)
				.ZoomCamera(() => 0.8f, false)
				.MoveCamera(() => wheelOfFortuneBaseGameObject.transform, true,
					result => cameraMovementComplete.Invoke())
				.Until(cameraMovementComplete);
			
			AddStep().DebugName("Pow! & message step")
				.ShowTutorialMessage(Loc.Get("wheelOpenedHeader"), Loc.Get("wheelOpenedMessage"), null, true)
				.ShowOverheadArrowAt(() => wheelOfFortuneBaseGameObject.GetComponent<View.UI.OverheadUI.IWorldPositionProvider>());

			AddStep().DebugName("Wait for click")
				.LockCameraForStep()
				.ShowRect(() => wheelOfFortuneBaseGameObject.GetComponent<View.UI.OverheadUI.IWorldPositionProvider>(),
					new Vector2(270.0f, 350.0f),
					new Vector2(20.0f, -250.0f),
					true)
				.ShowOverheadArrowAt(() => wheelOfFortuneBaseGameObject.GetComponent<View.UI.OverheadUI.IWorldPositionProvider>())
				.Until(() => Presenter.gui.wheelOfFortune.isVisible);

			base.Start();
		}
	}
}
