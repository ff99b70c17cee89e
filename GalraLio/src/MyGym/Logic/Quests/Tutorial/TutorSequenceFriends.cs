/*
 * Runs the friends tutorial for players at level 5 or above: it focuses the camera on the club and
 * shows a message, then points at the friends HUD button until the friends window opens, then
 * highlights a friend entry until the player switches to another gym. It reports that game saves
 * need blocking. Completing it blocks further tutorial starts, schedules a save and, two frames
 * later, switches the game mode to the demo level.
 */
#region Using Directives

using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Windows.Friends;

#endregion

namespace GalraLio.MyGym.Logic.Quests.Tutorial
{
	public class TutorSequenceFriends : TutorSequenceBase
	{
		private readonly UnityEvent onGoToFriendClicked = new UnityEvent();

		public TutorSequenceFriends(IGameCore gameCore, PresentationTutorial presenter) : base(gameCore, presenter)
		{
		}

		#region Signals

		[Inject]
		public SwitchToAnotherGymSignal SwitchToAnotherGymSignal { get; set; }

		[Inject]
		public IFriendsManager FriendsManager { get; set; }

		#endregion

		public override bool NeedBlockGameSave { get { return true; } }

		public override bool IsNeeded
		{
			// Also false while the level-up window is shown or the sequence is already running.
			get { return gameCore.playerProfile.level >= 5 && !presenter.gui.levelUp.isActiveAndEnabled && !IsRunning; }
		}

		public override void Init()
		{
			// Steps are only added in Start, so a non-empty list means this sequence was already
			// set up; it then returns before base.Init.
			if (Steps.Count > 0)
			{
				Debug.LogError("Trying to initialize TutorSequenceVisitorQuest for second time");
				return;
			}

			base.Init();
		}

		public override void Start()
		{
			AddStep()
					.DebugName("show message")
					.Do(() =>
					{
						FriendsManager.StartInGameJobs();
					})
					.MoveCamera(() =>
					{
						// Focus camera on club
						IClubInteractionProvider clubView = this.presenter.gameObject.GetComponent<IClubInteractionProvider>();
						var clubName = this.gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.Club);

						var clubRoom = clubView.GetRoom(clubName);

						// Returns null when the club is already the active room, otherwise the
						// club room's transform as the camera target.
						if (clubView.activeRoom == clubRoom)
							return null;

						return clubRoom.roomObject.transform;
					})
					.ShowTutorialMessage(Data.Loc.Get("friendVisitTutorialHeader"), Data.Loc.Get("friendVisitTutorialDetails"))
					;

			AddStep()
					.DebugName("open friends window")
					.ShowOverheadArrowAt(() => this.presenter.gui.hud.Get<View.UI.HUD.Elements.Buttons.FriendsHudButton>().transform, new Vector3(175f, 77f, 0f), new Vector3(0f, 0f, 270f))
					.ShowRect(() => (RectTransform)this.presenter.gui.hud.Get<View.UI.HUD.Elements.Buttons.FriendsHudButton>().transform, true)
					.LockCameraForStep()
					.Until(this.presenter.gui.friends.OnShowHandler)
					.Do(() =>
					{
						var btn = this.presenter.gui.hud.Get<View.UI.HUD.Elements.Buttons.FriendsHudButton>();
						// While this step is active the friends button opens its window with
						// scrolling locked; DoAtFinish clears these options and deactivates the
						// button again.
						btn.Options = new FriendWindowOptions { LockScroll = true };
						presenter.SetFriendsButtonActive(true);
					})
					.DoAtFinish(() =>
					{
						presenter.SetFriendsButtonActive(false);
						presenter.gui.hud.Get<View.UI.HUD.Elements.Buttons.FriendsHudButton>().Options = null;
					});
			AddStep()
					.DebugName("go to Lina")
					.Delay(0.1f)
					.ShowRect(GetLinaRect, true)
					.Do(() =>
					{
						// The gym-switch listener is added when the step runs and removed when it
						// finishes, so switches outside this step do not end it.
						SwitchToAnotherGymSignal.AddListener(OnGymSwitch);
					})
					.Until(onGoToFriendClicked)
					.DoAtFinish(() =>
					{
						SwitchToAnotherGymSignal.RemoveListener(OnGymSwitch);
					})
					;

			base.Start();
		}

		private void OnGymSwitch(Player player)
		{
			OnGoToFiendClickEvent();
		}

		private RectTransform GetLinaRect()
		{
			// Picks the FriendView with the smallest world x; First throws if no FriendView
			// exists.
			return UnityEngine.Object.FindObjectsOfType<FriendView>().OrderBy(view => view.transform.position.x).First().GetComponent<RectTransform>();
		}

		private void OnGoToFiendClickEvent()
		{
			onGoToFriendClicked.Invoke();
			PersistentCore.instance.Analytics.TutorialStepEvent(TutorialStepId.VisitLina);
		}

		protected override void CompleteSequence()
		{
			// The flag is set before base.CompleteSequence runs.
			gameCore.quests.tutorial.forceBlockTutorialsStart = true;
			base.CompleteSequence();

			gameCore.StartCoroutine(DelayedLinaClubLoding());

			Debug.Log("[Lina] completing Lina");

			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
		}
		
		private System.Collections.IEnumerator DelayedLinaClubLoding()
		{
			// Waits for two end-of-frame points before scheduling the mode switch, after
			// CompleteSequence has scheduled a save for the current frame.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			PersistentCore.ScheduleGameModeSwitching(GameMode.DemoLevel, DemoLevelSource.FromResource);
		}
	}
}
