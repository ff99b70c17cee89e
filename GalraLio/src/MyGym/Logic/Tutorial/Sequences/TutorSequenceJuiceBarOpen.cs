/*
 * Announces the juice bar once it becomes available for unlock. Start rotates, zooms and moves the
 * camera to the juice bar room, and locks the camera until the message step finishes. It then
 * shows a message after Delay(1). Save blocking is off and the HUD is blocked for this sequence.
 */
using System.Linq;
using GalraLio.MyGym.Core.Model;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Economy;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Presentation.Factories.PresentationModel;
using GalraLio.MyGym.View.PlayMaker.Fsm;
using GalraLio.MyGym.View.PlayMaker.Fsm.States;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.Audio;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.RewardsNotification;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceJuiceBarOpen : TutorSequenceBase
	{
		[Inject] public LogicJuiceBar LogicJuiceBar { get; set; }

		private readonly UnityEvent cameraMovementComplete = new UnityEvent();

		public override string ID => "TutorSequenceJuiceBarOpen";
		/// <summary>
		/// IsNeeded accepts only AvailableForUnlock, while Init rejects only CanUse. Other result
		/// types therefore pass Init but still fail IsNeeded.
		/// </summary>
		public override bool IsNeeded =>
			LogicJuiceBar.canUseMyFeature.type == CanUseFeatureResult.ResultType.AvailableForUnlock;

		public override bool IsRepeatable => false;

		public override bool NeedBlockGameSave => false;

		public override bool NeedBlockHUD => true;

		public override bool Init()
		{
			if (!base.Init())
				return false;

			var canUseMyFeature = LogicJuiceBar.canUseMyFeature;

			if(canUseMyFeature.type == CanUseFeatureResult.ResultType.CanUse)
				return false;

			return true;
		}

		public override void Start()
		{
			AddStep()
				.DebugName("camera go")
				.RotateCamera(() => 0, false)
				.ZoomCamera(() => 0.8f, false)
				.MoveCamera(() => Object.FindObjectsOfType<RoomView>().First(roomView => roomView.roomConductor.RoomSetupDataInfo.roomType == RoomType.JuiceBar).GetComponent<IWorldPositionProvider>(), true, b => cameraMovementComplete.Invoke(), false)
				.Do(() =>
				{
					// The lock spans both steps and is released only in the second step's finish,
					// unlike LockCameraForStep.
					Presenter.LockCamera(true);
					Presenter.ShowBlockRect(false);
				})
				.Until(cameraMovementComplete);

			AddStep()
				.DebugName("Pow! & message step")
				.Delay(1)
				.ShowTutorialMessage(Loc.Get("juiceBarOpenedHeader"), Loc.Get("juiceBarOpenedMessage"))
				.DoAtFinish(() =>
				{
					Presenter.LockCamera(false);
					Presenter.HideRect();
				});

			base.Start();
		}
	}
}
