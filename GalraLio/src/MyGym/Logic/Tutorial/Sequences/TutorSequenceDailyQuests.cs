/*
 * Shows the daily quests button to a player who has reached the start level set in the balance
 * data and whose club room is still at its initial size. Start centers the camera on the club and
 * highlights the button until the daily quests window shows, then waits for that window to hide.
 * Init rejects the sequence when no club room exists or when it has grown past its initial size.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Access;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceDailyQuests : TutorSequenceBase
	{
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IRoomManager RoomManager { get; set; }

		private readonly UnityEvent cameraMovementComplete = new UnityEvent();
		private string clubRoomName;

		public override string ID => "TutorDailyQuests";
		public override bool IsNeeded => PlayerProfile.level >= DataTables.instance.balanceData.Quests.DailyQuests.startLevel &&
			RoomManager.IsRoomAtInitialSize(clubRoomName);

		public override bool NeedBlockGameSave => true;

		public override bool IsRepeatable => false;

		public override bool NeedBlockHUD => false;

		public override bool Init()
		{
			if (!base.Init())
				return false;

			clubRoomName = RoomManager.GetRoomNameOfType(RoomType.Club);

			if (clubRoomName == null)
				return false;

			if (!RoomManager.IsRoomAtInitialSize(clubRoomName))
				return false;

			return true;
		}

		public override void Start()
		{
			// The button is looked up once by the path BotLeft, QuestHolderClub, BtnDailyQuests,
			// and the step lambdas reuse that reference.
			var bottomPanel = Presenter.gui.hud.transform.Find("BotLeft");
			var dailyQuestsButton  = bottomPanel.Find("QuestHolderClub").GetComponentInChild<RectTransform>("BtnDailyQuests");
			var room = Presenter.clubInteractionProvider.GetRoom(clubRoomName);

			// Skipped when the club is already the active room. Otherwise the camera jumps
			// instantly at zoom 0.8, and the MoveCamera callback invokes cameraMovementComplete to
			// end the step.
			AddStep()
				.DebugName("Move camera")
				.BreakAtStartIf(() => Presenter.clubInteractionProvider.activeRoomName == clubRoomName)
				.LockCameraForStep()
				.ZoomCamera(() => 0.8f)
				.MoveCamera(() => Presenter.clubInteractionProvider.activeRoomName == clubRoomName ? null : room.roomObject.transform,
					isInstant: true,
					oncomplete: b => cameraMovementComplete.Invoke())
				.Do(() => Presenter.ShowBlockRect(false))
				.Until(cameraMovementComplete);

			// The message, highlight and arrow stay until the daily quests window shows, and the
			// OpenDailyQuest analytics event is sent when the step finishes.
			AddStep()
				.DebugName("Show daily bonus icon")
				.LockCameraForStep()
				.ShowTutorialMessage(Loc.Get("dailyActivitiesShowMessage"))
				.ShowRect(() => dailyQuestsButton)
				.ShowOverheadArrowAt(() => dailyQuestsButton.transform, new Vector3(0, 120))
				.Until(Presenter.gui.dailyQuests.OnShowHandler)
				.DoAtFinish(() => Analytics.TutorialStepEvent(TutorialStepId.OpenDailyQuest));
			
			// Keeps the sequence open until the player closes the daily quests window again.
			AddStep()
				.DebugName("Wait for daily quest closed")
				.Until(Presenter.gui.dailyQuests.OnHideHandler);

			base.Start();
		}
	}
}
