/*
 * Drives the rank achievements window. It fills the list with one item per logic task, sets each
 * item to a progress, claim or completed state, and after layout scrolls to the first completed
 * task that is still unclaimed. The HUD achievements button moves the camera to the HQ object, and
 * the view's show callback triggers the refresh. The first refresh also advances the rank if
 * needed, syncs achievements and schedules a layout correction. Start must find the sport room
 * before any refresh, because every formatter receives it.
 */
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Achievements.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Openers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms.LinearExpandRoom;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using UnityEngine;


namespace GalraLio.MyGym.Presentation.Facades
{

	public class PresentationRankAchievements : BasePresenter<PresentationRankAchievements, LogicRankAchievements>
	{
		private RankAchievmentsView view;
		private LinearExpandRoomView sportRoom;

		/// <summary>
		/// The first UpdateView sets this to false, so the rank advance, the sync and the layout
		/// correction run once per presenter instance.
		/// </summary>
		private bool firstLaunch = true;

		// rect to center on
		private RectTransform firstUnclaimedItem;

		[Inject]
		public Logic.Tutorial.LogicTutorial LogicTutorial { get; set; }

		public override void Subscribe(LogicRankAchievements logic)
		{
			base.Subscribe(logic);

			// Claims from the rank level-up window and the debug sync button go straight to the
			// logic.
			gui.rankLvlUp.OnClaim = logic.OnClaimLevelUp;
			gui.dbgView.OnSyncAchievementsCallback = logic.SyncAllAchievements;
		}

		protected override void Awake()
		{
			base.Awake();

			gui.hud.Get<AchievementsHudButton>().Clicked += MoveToHQandShowView;
			view = gui.rankAchievements;
			view.OnUpdateContentOnShow_Callback = ShowUpdateView;
		}

		protected override void Start()
		{
			base.Start();
			RoomsPresenterGame roomsPresenter = GetComponent<RoomsPresenterGame>();
			// Requires a RoomsPresenterGame on the same GameObject and a room with the id
			// "SportClub" whose conductor carries a LinearExpandRoomView.
			sportRoom = roomsPresenter.GetRoom("SportClub").RoomConductor.gameObject.GetComponent<LinearExpandRoomView>();

		}

		public void UpdateIfVisible()
		{
			if(view.isVisible)
				UpdateView();
		}

		private void MoveToHQandShowView()
		{
			HqOpener hqOpener = FindObjectOfType<HqOpener>();
			IGameCamera controller = CameraController.instance;

			// The camera moves to the HQ position with zoom 0.75 and cannot be interrupted, and is
			// then centered on that same position.
			controller.Animate( new CameraMovement(){
				Position = hqOpener.transform.position,
				Interruptable = false,
				Zoom = 0.75f
			}, false);
			controller.CenterCameraOn(hqOpener.transform.position,  null, false, false);

			if (view.hq == null)
			{
				Debug.LogError("PresentationRankAchievements view.hq = null");
			}


		}

		private void ShowUpdateView()
		{
			UpdateView();
			// Scrolling waits until the end of the frame, so it uses item positions after the
			// rebuilt list has been laid out.
			StartCoroutine(CenterOnUnclaimed());
		}

		private IEnumerator CenterOnUnclaimed()
		{
			yield return new WaitForEndOfFrame();

			if (firstUnclaimedItem != null)
				view.CenterScrollToItem(firstUnclaimedItem);
		}

		private void UpdateView()
		{
			if (firstLaunch)
			{
				firstLaunch = false;
				logic.GoNextRunkIfNecessary();

				StartCoroutine(UglyHackFixLayout());

				logic.SyncAllAchievements();
			}


			List<LogicRankAchievementsTask> logicTasks = logic.tasks;
			// The view list is resized to the task count first, so viewTasks[i] exists for every
			// logic index.
			view.list.UpdateItemsCount(logicTasks.Count);

			List<RankAchievmentsViewListItem> viewTasks = view.list.items;

			view.completedRatio = logic.completedRatio;
			view.rankName = logic.rankName;

			// This is reset on each refresh. The loop keeps only the first task that is completed
			// but not yet claimed.
			firstUnclaimedItem = null;

			for (int i = 0; i < logicTasks.Count; i++)
			{
				LogicRankAchievementsTask logicTask = logicTasks[i];
				RankAchievmentsViewListItem viewTask = viewTasks[i];
				RankAchievementTaskFormatter formatter = new RankAchievementTaskFormatter(logicTask, sportRoom);

				viewTask.idx = i;
				viewTask.title = formatter.title;
				viewTask.subTitle = formatter.subTitle;
				viewTask.hint.title = formatter.hintTitle;
				viewTask.hint.desc = formatter.hintDesc;
				viewTask.icon = formatter.icon;
				viewTask.reward = logicTask.reward;

				if (!logicTask.claimed)
				{
					viewTask.claimOn = false;
					viewTask.progressOn = true;
					viewTask.completedOn = false;
					viewTask.steps = formatter.steps;
					viewTask.progress = formatter.progress;
					// This overrides the false value set above, so the claim button shows exactly
					// when the task is completed.
					viewTask.claimOn = logicTask.completed;
					viewTask.OnClaim_Callback = logic.OnClaim;

					if (firstUnclaimedItem == null && logicTask.completed)
					{
						firstUnclaimedItem = viewTask.transform as RectTransform;
					}
				}
				else if (logicTask.completedAndClaimed)
				{
					viewTask.claimOn = false;
					viewTask.progressOn = false;
					viewTask.completedOn = true;
				}
				else
				{
					Debug.LogError("IMPOSIBRU: Achievement item claimed but not completed");

					viewTask.claimOn = false;
					viewTask.progressOn = false;
					viewTask.completedOn = true;
				}
			}
		}

		// hack to fix wrong position calculation (I've no idea why it's occuring)
		private IEnumerator UglyHackFixLayout()
		{
			yield return new WaitForEndOfFrame();

			// Runs at the end of the frame of the first refresh, after the rebuilt list has been
			// laid out.
			view.UglyHackFixLayout();
		}

		public void RankLevelUp(int reward, int rank)
		{
			gui.rankLvlUp.Show();
			gui.rankLvlUp.reward = reward;
			gui.rankLvlUp.rank = rank;
		}

	}

}
