/*
 * Teaches a player of level 5 or more to expand the club room. Start first turns off character and
 * equipment selection and subscribes to the club room's prepareToExpandRequest. It then points at
 * an UnblockableCell and waits until a window opens or the expansion is canceled with the back
 * button. The last step waits for the buyWithResources window to hide, unless the cancel flag set
 * through SubscribeToPrepareExpandRequest makes it skip. Selection modes and canEditEquip are
 * restored when the second step finishes.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;

namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
	public class TutorSequenceExpand : TutorSequenceBase
	{
		[Inject] public BackButtonClicked BackButtonClicked { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IRoomManager RoomManager { get; set; }
		[Inject] public IPersonManager PersonManager { get; set; }
		[Inject] public IEquipmentManager EquipmentManager { get; set; }

		private readonly UnityEvent roomExpandWindowShow = new UnityEvent();
		private readonly UnityEvent onRoomExpandCancel = new UnityEvent();

		private bool roomExpandCanceled;

		public override string ID => "TutorSquenceExpand";
		public override bool NeedBlockGameSave => true;

		public override bool NeedBlockHUD => true;

		public override bool IsNeeded => PlayerProfile.level >= 5;

		public override void Start()
		{
			// The prepareToExpandRequest handler is attached here with an empty detach. It is
			// detached by the second step's Subscribe, so it stays attached across both steps.
			AddStep()
				.DebugName("show message")
				.Do(() =>
				{
					PersonManager.SetCharactersSelectionMode(false);
					EquipmentManager.SetEquipmentSelectionMode(false);
				})
				.Subscribe(
					() => Presenter.clubInteractionProvider.GetRoom(RoomManager.GetRoomNameOfType(RoomType.Club)).prepareToExpandRequest += SubscribeToPrepareExpandRequest,
					() => { }
				)
				.ShowTutorialMessage(Loc.Get("gymExpancionShowHeader"), Loc.Get("gymExpancionShowMessage"));

			AddStep()
				.DebugName("move/lock camera, show arrow, wait for expand")
				.MoveCamera(() => Object.FindObjectOfType<UnblockableCell>().transform)
				.ShowOverheadArrowAt(() => Object.FindObjectOfType<UnblockableCell>().transform.GetComponent<IWorldPositionProvider>())
				.Do(() =>
				{
					// Any window opening ends this step, because OnWindowOpened ignores the window
					// type and view.
					Presenter.gui.windows.OnWindowOpenedEvent += OnWindowOpened;
					// Equipment editing is switched off here and back on in this step's finish,
					// along with both selection modes.
					EquipmentManager.canEditEquip = false;
				})
				.Subscribe(
					() => { },
					() => Presenter.clubInteractionProvider.GetRoom(RoomManager.GetRoomNameOfType(RoomType.Club)).prepareToExpandRequest -= SubscribeToPrepareExpandRequest
				)
				.Until(roomExpandWindowShow)
				.Until(onRoomExpandCancel)
				.DoAtFinish(() =>
				{
					Presenter.gui.windows.OnWindowOpenedEvent -= OnWindowOpened;
					PersonManager.SetCharactersSelectionMode(true);
					EquipmentManager.SetEquipmentSelectionMode(true);
					Analytics.TutorialStepEvent(TutorialStepId.OpenExpand);
					EquipmentManager.canEditEquip = true;
				});

			// Skipped at start when the back button canceled the expansion during the previous
			// step.
			AddStep()
				.DebugName("wait for expand ended")
				.Until(Presenter.gui.buyWithResources.OnHideHandler)
				.DoAtFinish(() => Analytics.TutorialStepEvent(TutorialStepId.Expand))
				.BreakAtStartIf(() => roomExpandCanceled);

			base.Start();
		}

		private bool SubscribeToPrepareExpandRequest(string roomname)
		{
			// A one-shot back-button listener is added each time an expansion is prepared. When it
			// fires, it invokes onRoomExpandCancel, which ends the second step, and sets
			// roomExpandCanceled for the third step.
			BackButtonClicked.AddOnce(() => 
			{
				onRoomExpandCancel.Invoke();
				roomExpandCanceled = true;
			});

			return true;
		}

		private void OnWindowOpened(WindowTypes type, UIBaseView wnd)
		{
			roomExpandWindowShow.Invoke();
		}
	}
}
