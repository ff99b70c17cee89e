/*
 * Presenter for the rank achievements window: it binds HUD and HQ UI to the LogicRankAchievements
 * facade and fills the list with one row per task. Opening the view triggers ShowUpdateView, which
 * refreshes rows and, after the frame ends, scrolls to the first completed but unclaimed task. The
 * first refresh also asks logic to advance the rank if needed and to sync all achievements. Claim
 * buttons and the rank level-up popup call back into logic.
 */
using System.Linq;
using System.Collections;
using UnityEngine;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.Logic.Achievements.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.Rooms.LinearExpandRoom;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Presentation.Base;

namespace GalraLio.MyGym.Presentation.Facades
{
	public class PresentationRankAchievements : BasePresenter<PresentationRankAchievements, LogicRankAchievements>
	{
		private RankAchievmentsView view;
		private LinearExpandRoomView sportRoom;
		private RectTransform firstUnclaimedItem;
		private bool firstLaunch = true;

		public override void Subscribe( LogicRankAchievements logic )
		{
			base.Subscribe(logic);
			
			// The level-up popup's claim goes straight to logic.
			gui.rankLvlUp.OnClaim = logic.OnCliamLevelUp;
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

			gui.hq.onShowByCityClick += OnShowByCityClickHQ;
			
			var clubGame = GetComponent<PresentationClubGame>();
			// The sport club room view is kept for the task formatter, which receives it for every
			// row.
			sportRoom = (clubGame.GetRoom("SportClub").roomConductor).gameObject.GetComponent<LinearExpandRoomView>();
		}

		private void OnShowByCityClickHQ()
		{
			// HQ opens from the city only when no tutorial runs or the running one is the trainers
			// unlock tutorial.
			if ( !logic.isAnyTutorialRunning || logic.IsTutorialRunning<TutorSequenceTrainersUnlock>() )
			{
				gui.hq.Show();
			}
		}

		public void UpdateIfVisible()
		{
			if (view.isVisible)
			{
				UpdateView();
			}
		}

		private void MoveToHQandShowView()
		{
			if(view.hq != null)
				view.Show();
			else
			{
				Debug.LogError( $"{GetType().Name} view.hq = null");
				view.Show();
			}
		}

		private void ShowUpdateView()
		{
			UpdateView();
			StartCoroutine(CenterOnUnclaimed());
		}

		private IEnumerator CenterOnUnclaimed()
		{
			// Waiting for end of frame lets the refreshed list lay out before scrolling.
			yield return new WaitForEndOfFrame();

			if(firstUnclaimedItem != null)
				view.CenterScrollToItem(firstUnclaimedItem);
		}

		private void UpdateView()
		{
			// Runs only on the first refresh, before rows are filled.
			if (firstLaunch)
			{
				firstLaunch = false;
				logic.GoNextRunkIfNecessary();
				StartCoroutine(UglyHackFixLayout());
				logic.SyncAllAchievements();
			}

			var tasks = logic.tasks;
			
			// The list is resized to the task count first, so items can be indexed in step with
			// tasks.
			view.list.UpdateItemsCount(tasks.Count);
			
			var items = view.list.items;

			view.completedRatio = logic.completedRatio;
			view.rankName = logic.rankName;
			
			firstUnclaimedItem = null;
			
			for (int i = 0; i < tasks.Count; i++)
			{
				var item = tasks[i]; 
				var listItem = items[i];
				var formatter = new RankAchievementTaskFormatter(item, sportRoom);

				listItem.idx = i;
				listItem.title = formatter.title;
				listItem.subTitle = formatter.subTitle;
				
				listItem.hint.title = formatter.hintTitle;
				listItem.hint.desc = formatter.hintDesc;
				
				listItem.icon = formatter.icon;
				listItem.reward = item.reward;
				
				// Unclaimed tasks show progress and a claim button only when completed; claimed
				// tasks show the completed state, and a claimed task that is not completed is
				// logged and still shown as completed.
				if (!item.claimed)
				{
					listItem.claimOn = false;
					listItem.progressOn = true;
					listItem.completedOn = false;

					listItem.steps = formatter.steps;
					listItem.progress = formatter.progress;

					listItem.claimOn = item.completed;
						
					listItem.OnClaim_Callback = logic.OnClaim;

					// Only the first completed unclaimed row becomes the scroll target; it is
					// reset to null on each refresh.
					if( firstUnclaimedItem == null && item.completed )
					{
						firstUnclaimedItem = listItem.transform as RectTransform;
					}
				}
				else if(item.completedAndClaimed)
				{
					listItem.claimOn = false;
					listItem.progressOn = false;
					listItem.completedOn = true;
				}
				else
				{
					Debug.LogError("IMPOSIBRU: Achievement item claimed but not completed");
					
					listItem.claimOn = false;
					listItem.progressOn = false;
					listItem.completedOn = true;
				}
			}
			
		}

		private IEnumerator UglyHackFixLayout()
		{
			yield return new WaitForEndOfFrame();
			view.UglyHackFixLayout();
		}

		/// <summary>
		/// Shows the level-up popup, then sets its reward and rank.
		/// </summary>
		public void RankLevelUp(int reward, int rank)
		{
			gui.rankLvlUp.Show();
			gui.rankLvlUp.reward = reward;
			gui.rankLvlUp.rank = rank;
		}
	}
}
