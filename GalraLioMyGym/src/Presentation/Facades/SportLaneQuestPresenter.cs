/*
 * Presents the sport lane quest. It turns the state of a SportLaneQuestLogic into the
 * SportLaneQuestView, tweens for the quest planks on a tagged board, and an overhead icon, and it
 * sends claim, quest selection and cooldown-skip actions back to the logic. Events from the view,
 * the logic and static person events all go through ScheduleUpdateQuestView, which merges them
 * into one coroutine that runs a frame later. Subscribe connects the view and logic handlers.
 * Start adds the static handlers, finds the board, builds the icon and plank array, and waits for
 * GameStarted before the first board and icon refresh. Unsubscribe and OnDestroy remove those
 * handlers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using SportsmanType = GalraLio.MyGym.Data.Person.SportsmanType;

namespace GalraLio.MyGym.Presentation.Facades
{
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Lane Quest")]
	[DisallowMultipleComponent]
	public class SportLaneQuestPresenter : BasePresenter<SportLaneQuestPresenter, SportLaneQuestLogic>
	{
		/// <summary>
		/// Start uses this tag to look up the board object; if no object has it, neither the
		/// overhead icon nor the plank tweens are set up.
		/// </summary>
		static readonly string sportLaneQuestBoardTag = "SportLaneQuestBoard";

		/// <summary>
		/// Name of the board's child whose world position becomes the fixed anchor of the overhead
		/// icon.
		/// </summary>
		static readonly string iconAttachmentObjectName = "icon_attachment";

		/// <summary>
		/// Index into the current lane quest's list. OnQuestSelected changes it only when the view
		/// accepts the new index, and the selectedQuest getter resets it to 0 when the stored index
		/// gives no quest.
		/// </summary>
		int selectedQuestIndex = 0;
		LaneQuestLogic LaneQuest => logic.CurrentLaneQuest;
		SportLaneQuestView View => gui.sportLaneQuest;
		/// <summary>
		/// If the stored index returns null, for example a stale index after a new quest list
		/// arrived, the getter falls back to index 0. The result can still be null when the list
		/// has no quest at 0.
		/// </summary>
		SingleSportLaneQuest selectedQuest
		{
			get
			{
				var res = logic.CurrentLaneQuest.GetQuest(selectedQuestIndex);
				if (res == null) 
				{
					selectedQuestIndex = 0; // Защита на случай, если мы продолжаем играть ввиду логических ошибок с WaitForNewQuests
					res = logic.CurrentLaneQuest.GetQuest(selectedQuestIndex);
				}
				return res;
			}
		}
		/// <summary>
		/// Holds one tween per board element, in the same order as the quest list. An entry stays
		/// null when its element has no LeanTweenTransform, and the whole array stays null without
		/// a non-empty GameObjectsArray.
		/// </summary>
		LeanTweenTransform[] questPlanksOnBoard;
		[Inject]
		public LogicTutorial LogicTutorial { get; set; }
		[Inject]
		public LogicSportsmen LogicSportsmen { get; set; }
		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject]
		public GameStarted GameStarted { get; set; }
		/// <summary>
		/// The claim handler is assigned rather than added, so it replaces any handler already set
		/// on the view.
		/// </summary>
		public override void Subscribe(SportLaneQuestLogic laneQuestLogic)
		{
			base.Subscribe(laneQuestLogic);
			View.onQuestSelected += OnQuestSelected;
			View.onClaimButtonPressed = Claim;
			View.OnShow_Callback += ScheduleUpdateQuestView;
			View.onShowByCityClick += OnShowByCityClick;
			View.onSkipCooldown.AddListener(TrySkipCooldown);
			logic.onQuestsUpdated += ScheduleUpdateQuestView;
			logic.onRoomSizeUpdated += OnRoomSizeUpdated;
		}
		/// <summary>
		/// The Unity bool check skips the view handlers once the view object has been destroyed.
		/// The logic handlers, including OnExerciseFinish added in Start, are removed before logic
		/// is cleared, because removing them needs it.
		/// </summary>
		public override void Unsubscribe(SportLaneQuestLogic laneQuestLogic)
		{
			base.Unsubscribe(laneQuestLogic);
			if (View)
			{
				View.onQuestSelected -= OnQuestSelected;
				View.OnShow_Callback -= ScheduleUpdateQuestView;
				View.onShowByCityClick -= OnShowByCityClick;
				View.onSkipCooldown.RemoveListener(TrySkipCooldown);
			}
			logic.onQuestsUpdated -= ScheduleUpdateQuestView;
			logic.onRoomSizeUpdated -= OnRoomSizeUpdated;
			logic.OnExerciseFinish -= OnLogicExerciseFinish;
			logic = null;
		}

		/// <summary>
		/// Refreshes only while the view is visible and only for sportsmen whose restored flag is
		/// false. The three handlers below use the same visibility gate.
		/// </summary>
		void OnCharacterBirthEvent(Person person, bool restored, Destination destination)
		{
			if (View.isVisible && person is PersonSportsman && restored == false)
				ScheduleUpdateQuestView();
		}

		void OnSportsmanTypeChangedEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
		{
			if (View.isVisible)
				ScheduleUpdateQuestView();
		}

		void OnCharacterLeavingRoomEvent(Person person, bool kicked)
		{
			if (View.isVisible && person is PersonSportsman)
				ScheduleUpdateQuestView();
		}

		void OnCharacterEnteredRoomEvent(Person person)
		{
			if (View.isVisible && person is PersonSportsman)
				ScheduleUpdateQuestView();
		}

		protected override void Start()
		{
			base.Start();
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += OnSportsmanTypeChangedEvent;
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Event += OnCharacterBirthEvent;
			StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent;
			StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Event += OnCharacterLeavingRoomEvent;
			logic.OnExerciseFinish += OnLogicExerciseFinish;
			// The lambda reads the view's visibility each time the logic evaluates it, not once at
			// Start.
			logic.SetAutoFinishCooldownCondition(() => gui.sportLaneQuest.isVisible); // Закрывать Лент Квест, если мы не запрашиваем информацию о его текущем стейте (оптимизация процессинга)

			var board = GameObject.FindGameObjectWithTag(sportLaneQuestBoardTag);
			if (board != null)
			{
				// The icon is instantiated only when the attachment child exists. Its position is
				// read once here and does not follow later moves of the board.
				if (overheadIcon != null)
				{
					var iconAttachment = board.transform.Find(iconAttachmentObjectName);
					if (iconAttachment != null)
					{
						overheadIcon.Instantiate(this);
						overheadIcon.instance.onClick.AddListener(OnOverheadUIClick);
						overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(iconAttachment.position);
					}
				}
				else
				{
					Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
				}

				var questsArray = board.GetComponent<GameObjectsArray>();
				// The array is sized to the board's element count, so a plank's index matches a
				// quest index in UpdateBoardPlanks.
				if (questsArray != null && questsArray.array.Length > 0)
				{
					questPlanksOnBoard = new LeanTweenTransform[questsArray.array.Length];
					for (int i = 0; i < questPlanksOnBoard.Length; i++)
					{
						var tween = questsArray.array[i].GetComponent<LeanTweenTransform>();
						if (tween != null)
						{
							questPlanksOnBoard[i] = tween;
						}
					}
				}
			}

			// Planks and icon are first refreshed when the game starts, not here, presumably
			// because quest data may not be ready yet.
			GameStarted.AddOnce(OnGameStarted);
		}

		protected override void OnDestroy()
		{
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= OnSportsmanTypeChangedEvent;
			StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Event -= OnCharacterBirthEvent;
			StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent;
			StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Event -= OnCharacterLeavingRoomEvent;
			base.OnDestroy();
		}

		private void OnLogicExerciseFinish()
		{
			UpdateBoardPlanks();
			UpdateOverheadUI();
		}

		private void OnGameStarted(bool isInitialSave)
		{
			UpdateOverheadUI();
			UpdateBoardPlanks();
		}

		private void OnShowByCityClick()
		{
			if (logic.IsClubInEditMode) return; // Запрет запуска квеста во время режима архитектора (лоад комнат в тот момент будет сбросан и реквесты новых квестов полаются в никуда)
			if (LogicTutorial.IsAnyTutorialRunning && !logic.IsLaneQuestTutorialRunning) return; // Если сейчас остальные туториалы, то LaneQuest запущен не будет

			// When the feature is locked, a confirm window with the locked header and message is
			// shown instead of the quest view.
			if (logic.CanUseMyFeature)
			{
				View.Show();
			}
			else
			{
				gui.confirmWnd.OnCustom(Loc.Get("laneQuestLockedHeader"), Loc.Get("laneQuestLockedMessage"), null, false);
			}
		}
		/// <summary>
		/// This is async void, so the view's listener returns at the first await and nothing waits
		/// for the skip to finish. If no state is skippable, the call does nothing.
		/// </summary>
		private async void TrySkipCooldown()
		{
			var stateSkippable = logic.CurrentStateSkippable;
			if (stateSkippable != null)
			{
				await stateSkippable.TrySkipAsync();
			}
		}

		protected override UIBaseView GetView()
		{ 
			return View;
		}
		/// <summary>
		/// Reads the quest by the raw index, not through selectedQuest, so a missing quest is
		/// logged instead of silently switching to index 0. When sportsmen are short,
		/// EvaluateSportsmenPurchase gets two callbacks: the first claims with that shortage passed
		/// as ignored and goes back to the view, and the second reports the missing money as an
		/// item price.
		/// </summary>
		void Claim()
		{
			if (logic.CurrentLaneQuest != null)
			{
				var quest = logic.CurrentLaneQuest.GetQuest(selectedQuestIndex);
				if (quest != null)
				{
					var sportsmanShortage = quest.GetSporsmenShortage(LogicSportsmen);
					if (sportsmanShortage != null && sportsmanShortage.Length > 0)
					{
						EvaluateSportsmenPurchase(
							sportsmanShortage,
							(x) => 
							{
								PerformClaim(sportsmanShortage);
								GoBackToMyView();
							},
							(x) => 
							{
								PlayerProfile.SendNotEnoughMoneyEvent(x.ToItemPrice(), false);
							},
							null);
					}
					else
					{
						PerformClaim(null);
					}
				}
				else
				{
					Debug.LogErrorFormat("logic.currentLaneQuest.GetQuest() returned NULL! selectedQuestIndex = {0}", selectedQuestIndex);
				}
			}
			else
			{
				Debug.LogError("logic.currentLaneQuest is NULL!");
			}
		}

		/// <summary>
		/// A full storage becomes a storage warning, and any other exception is logged, so a failed
		/// claim never reaches the view's button handler.
		/// </summary>
		void PerformClaim(SportsmanCostUnit[] ignoredShortage)
		{
			try
			{
				logic.Claim(selectedQuestIndex, ignoredShortage);
			}
			catch (NeedMoreStorageException )
			{
				playerProfileInteractionProvider.WarnStorageIsFull(true);
			}
			catch (System.Exception e)
			{
				Debug.LogError("Something wrong with claiming of lane quest: " + e);
			}
		}

		/// <summary>
		/// Reselecting the current index returns without a refresh. The index changes only when
		/// View.SetSelectedQuest returns true.
		/// </summary>
		void OnQuestSelected(int questindex)
		{
			if (selectedQuestIndex == questindex)
			{
				return;
			}
			if (View.SetSelectedQuest(questindex))
			{
				selectedQuestIndex = questindex;
				ScheduleUpdateQuestView();
			}
		}
		void OnRoomSizeUpdated(Room room)
		{
			UpdateOverheadUI();
		}

		#region Награда

		/// <summary>
		/// Makes the reward canvas fully opaque, then fades it to transparent over the given number
		/// of seconds.
		/// </summary>
		public void TakeRewardFX(float seconds)
		{
			var c = View.sequenceRewardCanvas;
			c.alpha = 1.0f;
			LeanTween.alphaCanvas(c, 0.0f, seconds);
		}

		/// <summary>
		/// The reward panel shows only in WaitForNewQuests with a reward present. Each call with a
		/// non-null reward asks the logic again to destroy it after 3 seconds.
		/// </summary>
		public void UpdateReward()
		{
			var reward = logic.SequenceReward;
			View.sequenceRewardOn = 
				LaneQuest.State == LaneQuestState.WaitForNewQuests 
				&& reward != null;
			if (reward != null)
			{
				View.sequenceReward = reward;
				logic.DestroyRewardInSeconds(3.0f);
			}
		}
		#endregion	


		/// <summary>
		/// This field is non-null while a refresh is pending, so it also works as the flag that
		/// merges repeated schedule requests.
		/// </summary>
		private IEnumerator updateQuestViewJob;

		/// <summary>
		/// Three events in one frame start a single coroutine; later calls are ignored until the
		/// job clears the field.
		/// </summary>
		void ScheduleUpdateQuestView()
		{
			if (updateQuestViewJob == null)
			{
				updateQuestViewJob = UpdateQuestViewJob();
				if (updateQuestViewJob != null)
					StartCoroutine(updateQuestViewJob);
			}
		}

		/// <summary>
		/// Waits one frame before reading state. Because the try/catch stops any exception from
		/// escaping, the job field is always cleared afterwards, so later schedule requests still
		/// start a new job.
		/// </summary>
		IEnumerator UpdateQuestViewJob()
		{
			// Мигание вьюхи
			yield return null;
			try
			{
				logic.FinishCooldownStateIfCan();
				var questsList = LaneQuest.GetQuestList();
				// An unclaimed quest with a shortage above 0 maps to Active, an unclaimed quest
				// with no shortage maps to Waiting, and a claimed quest maps to Completed.
				var questsCompleteStatus = questsList.Select(q => 
				{
					if (q.Claimed == false)
						return ((logic.GetSportsmenShortage(q)) > 0) ? LaneQuestNameItem.QuestState.Active : LaneQuestNameItem.QuestState.Waiting;
					else 
						return LaneQuestNameItem.QuestState.Completed;
				}).ToArray();
				View.progressOn = LaneQuest.State != LaneQuestState.WaitForNewQuests;
				View.progress = logic.Progress;
				UpdateReward();
				// Progress and reward update whatever the selection. Names, info, planks and icon
				// update only when a quest is available.
				var sq = selectedQuest;
				if (selectedQuest != null)
				{
					var viewData = new SportLaneQuestInfoViewData(sq, LogicSportsmen, LaneQuest, 
																  logic.CurrentStateSkippable, logic.QuestManager.GetPersistentData().questStateTimer)
					{
						isBuyButtonInteractable = !logic.IsTutorialQuest // При туторном квесте нельзя использовать коины, т.к. у игрока их сначала нету
					};
					// Tutorial and ProgressAccumulation show the quest names with a fixed bubble
					// text. WaitForNewQuests hides the names and picks a failed or participated
					// text. Any other state leaves the bubble text unset.
					switch (LaneQuest.State)
					{
						case LaneQuestState.Tutorial:
							View.SetQuestNames(questsList.Select(q => Loc.Get(q.questTypeId)).ToArray(), selectedQuestIndex);
							viewData.bubbleText = Loc.Get("laneQuestLetsdoit");
							break;
						case LaneQuestState.ProgressAccumulation:
							View.SetQuestNames(questsList.Select(q => Loc.Get(q.questTypeId)).ToArray(), selectedQuestIndex);
							viewData.bubbleText = Loc.Get("laneQuestEventsDuration");
							break;
						case LaneQuestState.WaitForNewQuests:
							View.HideQuestNames();
							viewData.bubbleText = LaneQuest.IsLastProgressAccumulationFailed ? Loc.Get("laneQuestFailedInTime") : Loc.Get("laneQuestSuccesfulyParticipated");
							break;
					}
					View.SetQuestComplete(questsCompleteStatus);
					View.SetQuestInfo(viewData);
					UpdateBoardPlanks();
					UpdateOverheadUI();
				}
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			updateQuestViewJob = null;
		}
		/// <summary>
		/// Each plank gets a tween state. In ProgressAccumulation or Tutorial, a shortage of 0
		/// gives 1 and a shortage of 3 gives 2. WaitForNewQuests, a completed quest, or a plank
		/// index past the list's count gives 0. If the feature can't be used, every plank gets 0.
		/// </summary>
		public void UpdateBoardPlanks()
		{
			if (LaneQuest == null || questPlanksOnBoard == null)
				return;

			var visible = logic.CanUseMyFeature;

			var list = LaneQuest.GetQuestList();
			// Without a GameObjectsArray with at least one element on the tagged board,
			// questPlanksOnBoard stays null and nothing is updated.
			for (int j = 0; j < questPlanksOnBoard.Length; j++)
			{
				var anim = questPlanksOnBoard[j];
				if (anim != null)
				{
					if (visible)
					{
						var currentQuest = j < list.Count ? list[j] : null;
						
						// Определяем значение PlankState:
						// 0 - в доске обвод отсутствует для квеста (или нету лент квеста вообще)
						// 1 - есть обвод для квеста, по которому ХВАТАЕТ спортсменов
						// 2 - есть обвод для квеста, по которому не хватает спортсменов
						int state = 0;
						if (currentQuest != null)
						{
							var shortage = logic.GetSportsmenShortage(currentQuest);
							var isEnough = shortage <= 0;
							state = (LaneQuest.State == LaneQuestState.ProgressAccumulation || LaneQuest.State == LaneQuestState.Tutorial)
								? isEnough
									? 1
									: 2
								: 0;
							
							if (currentQuest.Completed)
								state = 0;
						}
						anim.RunTween(state);
					}
					else
					{
						anim.RunTween(0);
					}
				}
			}
		}
		#region Overhead UI
		/// <summary>
		/// When this holder is null, Start logs a warning and UpdateOverheadUI does nothing.
		/// </summary>
		[SerializeField]
		public SingleActionIcon.Holder overheadIcon;

		/// <summary>
		/// Icon data is applied only while the feature is usable: planCompleted in
		/// WaitForNewQuests, progress in every other state. The icon object is hidden otherwise.
		/// </summary>
		void UpdateOverheadUI()
		{
			if (overheadIcon != null)
			{
				if (overheadIcon.icon != null)
				{
					var visible = logic.CanUseMyFeature;
					if (visible)
					{
						var data = new OverheadUIDataBuildings()
						{
							state = LaneQuest.State == LaneQuestState.WaitForNewQuests ? OverheadUIDataBuildings.State.planCompleted : OverheadUIDataBuildings.State.progress
						};
						data.ApplyData(overheadIcon.instance);
					}
					overheadIcon.icon.gameObject.SetActive(visible);
				}
			}
		}

		/// <summary>
		/// A click on the icon goes through the same edit-mode, tutorial and lock checks as a click
		/// in the city.
		/// </summary>
		void OnOverheadUIClick()
		{
			OnShowByCityClick();
		}
		#endregion
	}
}
