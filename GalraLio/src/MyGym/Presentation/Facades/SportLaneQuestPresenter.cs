/*
 * Connects the lane quest logic to its UI window, to the quest planks on the scene board and to an
 * overhead icon above that board. Logic events, view callbacks and, while the window is shown,
 * character events all call ScheduleUpdateQuestView, which runs one refresh on the next frame no
 * matter how many requests arrive. That refresh lets the logic finish a pending cooldown first,
 * then rebuilds quest names, states, progress, reward and info, and finally updates the planks and
 * icon. Claiming first checks for missing sportsmen and routes through a purchase step before
 * calling the logic's Claim. Start must run after Subscribe because it uses logic and registers
 * further handlers on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Lane Quest")]
    public class SportLaneQuestPresenter: BasePresenter<SportLaneQuestPresenter, SportLaneQuestLogic> 
    {
        /// <summary>
        /// Tag used in Start to find the board object; without it there are no planks and no
        /// overhead icon.
        /// </summary>
        private static readonly string sportLaneQuestBoardTag = "SportLaneQuestBoard";
        /// <summary>
        /// Name of the board child whose world position anchors the overhead icon.
        /// </summary>
        private static readonly string iconAttachmentObjectName = "icon_attachment";

        //---------------------------------------------------------------------

        public SportLaneQuestPresenter() : base() { }

        //---------------------------------------------------------------------

        private LaneQuestLogic laneQuest { get { return logic.currentLaneQuest; } }
        
        private SportLaneQuestView view { get { return gui.sportLaneQuest; } }

        /// <summary>
        /// Falls back to quest 0 when the stored index returns no quest and keeps that reset. For
        /// example, index 2 with only two quests becomes 0.
        /// </summary>
        private SingleSportLaneQuest selectedQuest 
        { 
            get 
            { 
                var quest = logic.currentLaneQuest.GetQuest(selectedQuestIndex);

                if (quest == null)
                {
                    selectedQuestIndex = 0;
                    quest = logic.currentLaneQuest.GetQuest(selectedQuestIndex);
                }
                
                return quest; 
            } 
        }
        /// <summary>
        /// Set only through OnQuestSelected or by the fallback in selectedQuest; Claim uses it
        /// directly, without the fallback.
        /// </summary>
        private int selectedQuestIndex = 0;

        //---------------------------------------------------------------------

        private LeanTweenTransform[] questPlanksOnBoard;

        //---------------------------------------------------------------------

        public override void Subscribe(SportLaneQuestLogic laneQuestLogic)
        {
            base.Subscribe(laneQuestLogic);

            // onClaimButtonPressed is assigned rather than added, so it replaces whatever handler
            // the view held.
            view.onQuestSelected += OnQuestSelected;
            view.onClaimButtonPressed = Claim;
            view.OnShow_Callback += ScheduleUpdateQuestView;
            view.onShowByCityClick += OnShowByCityClick;
            view.onSkipCooldown.AddListener(TrySkipCooldown);

            logic.onQuestsUpdated += ScheduleUpdateQuestView;
            logic.onRoomSizeUpdated += OnRoomUpdated;
        }

        public override void Unsubscribe(SportLaneQuestLogic laneQuestLogic)
        {
            base.Unsubscribe(laneQuestLogic);

            // A destroyed Unity view compares as false, so its handlers are removed only while it
            // still exists.
            if (view)
            {
                view.onQuestSelected -= OnQuestSelected;
                view.OnShow_Callback -= ScheduleUpdateQuestView;
                view.onShowByCityClick -= OnShowByCityClick;
                view.onSkipCooldown.RemoveListener(TrySkipCooldown);
            }

            logic.onQuestsUpdated -= ScheduleUpdateQuestView;
            logic.onRoomSizeUpdated -= OnRoomUpdated;
            // OnExerciseFinish was registered in Start rather than Subscribe, but it is removed
            // here together with the others.
            logic.OnExerciseFinish -= OnExerciseFinished;
            logic = null;
        }

        private void OnCharacterBirthEvent(Person person, bool restored, CharacterDestination destination)
        {
            // Restored sportsmen are skipped; only newly created ones trigger a refresh.
            if (person is PersonSportsman && !restored)
            {
                ScheduleUpdateQuestView();
            }
        }
        
        private void OnSportsmanTypeChangedEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
        {
            ScheduleUpdateQuestView();
        }

        private void OnCharacterLeavingRoomEvent(Person person, bool kicked)
        {
            if(person is PersonSportsman)
            {
                ScheduleUpdateQuestView();
            }
        }
        private void OnCharacterEnteredRoomEvent(Person person) 
        {
            if(person is PersonSportsman)
            {
                ScheduleUpdateQuestView();
            }
        }
        
        [SerializeField]
        public SingleActionIcon.Holder overheadIcon;

        //-----------------------------------------------------

        protected override void Start() 
        {
            base.Start();

            // When no board is found, questPlanksOnBoard stays null and the overhead icon is never
            // created.
            var boardObject = GameObject.FindGameObjectWithTag(sportLaneQuestBoardTag);
            if (boardObject != null)
            {
                if (overheadIcon != null)
                {
                    var iconAttachment = boardObject.transform.Find(iconAttachmentObjectName);

                    if (iconAttachment != null)
                    {
                        // The icon is pinned to the attachment's position at startup; it does not
                        // follow the attachment if that later moves.
                        overheadIcon.Instantiate(this, true);
                        overheadIcon.instance.onClick.AddListener(OnOverheadUIClick);
                        overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(iconAttachment.position, true);
                    }
                }
                else
                {
                    Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", this.GetType().Name);
                }

                var questsArray = boardObject.GetComponent<GameObjectsArray>();
                if(questsArray != null && questsArray.array.Length > 0)
                {
                    // Planks line up by index with the board's object array; entries without a
                    // LeanTweenTransform stay null and are skipped later.
                    questPlanksOnBoard = new LeanTweenTransform[questsArray.array.Length];

                    for(var i = 0; i < questPlanksOnBoard.Length; i++)
                    {
                        var tween = questsArray.array[i].GetComponent<LeanTweenTransform>();
                        if(tween != null)
                        {
                            questPlanksOnBoard[i] = tween;
                        }
                    }
                }
            }

            // Character and sportsman-type events are subscribed on show and removed on hide, so
            // they cause refreshes only while the window is visible.
            view.OnShow_Callback += () => { StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += OnSportsmanTypeChangedEvent; };
            view.OnShow_Callback += () => { StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += OnCharacterBirthEvent; };
            view.OnShow_Callback += () => { StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent; };
            view.OnShow_Callback += () => { StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Event += OnCharacterLeavingRoomEvent; };

            view.OnHide_Callback += () => { StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= OnSportsmanTypeChangedEvent; };
            view.OnHide_Callback += () => { StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= OnCharacterBirthEvent; };
            view.OnHide_Callback += () => { StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent; };
            view.OnHide_Callback += () => { StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Event -= OnCharacterLeavingRoomEvent; };

            UpdateOverheadUI();
            UpdateBoardPlanks();

            // Exercise completion updates the planks and icon directly, without going through the
            // scheduled refresh.
            logic.OnExerciseFinish += OnExerciseFinished;

            // The cooldown may auto-finish only while the lane quest window is visible.
            logic.SetAutoFinishCooldownCondition(()=>
            {
                return gui.sportLaneQuest.isVisible;
            });
        }

        void OnShowByCityClick()
        {
            // Clicks do nothing while the club is in edit mode.
            if (logic.isClubInEditMode == true)
            {
                return;
            }

            // While a tutorial runs, the window opens only if that tutorial is the lane quest one.
            if (logic.isAnyTutorialRunning)
            {
                if (logic.isLaneQuestTutorialRunning == false)
                {
                    // some other tutorial is running
                    return;
                }
            }

            if (logic.canUseMyFeature == true)
            {
                view.Show();
            }
            else
            {
                // A locked feature shows the lock message instead of opening the window.
                this.gui.confirmWnd.OnCustom(Loc.Get("laneQuestLockedHeader"), Loc.Get("laneQuestLockedMessage"));
            }
        }

        void TrySkipCooldown()
        {
            // Exceptions are logged here so they do not escape into the view's callback.
            try
            {
                logic.SkipCooldown();
            }
            catch (Exception e)
            {
                Debug.LogError("Something wrong with skipping coolodwn of lane quest: " + e);
            }
        }

        protected override UIBaseView GetView()
        {
            return view;
        }

        private void Claim()
        {
            if (logic.currentLaneQuest != null)
            {
                // Reads selectedQuestIndex directly, so an out-of-range index is logged as an
                // error instead of being reset to 0.
                var quest = logic.currentLaneQuest.GetQuest(selectedQuestIndex);

                if (quest != null)
                {
                    // A non-empty result means the quest lacks sportsmen; these must be bought
                    // before claiming.
                    var shortages = quest.GetSporsmenShortage(logic.sportsmen);

                    if (shortages != null && shortages.Length > 0)
                    {
                        EvaluateSportsmenPurchase(
                            shortages,
                            onPurchased: (cost) =>
                            {
                                // After a successful purchase the claim is made with the bought
                                // shortages passed as ignoredShortage.
                                PerformClaim(shortages);

                                GoBackToMyView();
                            },
                            onNotEnoughMoney: (cost) =>
                            {
                                logic.playerProfile.SendNotEnoughMoneyEvent(cost, true);
                            },
                            onNotNeeded: null);

                        // Returning here means no claim is made unless the purchase succeeds.
                        return;
                    }

                    // No shortage, so the claim goes ahead with nothing to ignore.
                    PerformClaim(null);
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

        void PerformClaim(SportsmanCostUnit[] ignoredShortage)
        {
            try
            {
                logic.Claim(selectedQuestIndex, ignoredShortage);
            }
            catch (NeedMoreStorageException)
            {
                playerProfileInteractionProvider.WarnStorageIsFull();
            }
            catch (Exception e)
            {
                Debug.LogError("Something wrong with claiming of lane quest: " + e);
            }
        }

        private void OnQuestSelected(int questindex) 
        {
            // Ignores reselecting the current quest and any index the view rejects; only an
            // accepted change is stored and refreshed.
            if (this.selectedQuestIndex != questindex && view.SetSelectedQuest(questindex))
            {
                this.selectedQuestIndex = questindex;
                ScheduleUpdateQuestView();
            }
        }

        private void OnRoomUpdated(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupData)
        {
            // Only sport club room updates affect the overhead icon.
            if (roomSetupData.roomType == RoomType.SportClub)
            {
                UpdateOverheadUI();
            }
        }

        public void TakeRewardFX(float seconds) 
        {
            var reward = logic.sequenceReward;

            var canvasGroup = view.sequenceRewardCanvas;
            // The reward canvas is shown fully, then faded to zero over the given seconds.
            canvasGroup.alpha = 1f;
            LeanTween.alphaCanvas(canvasGroup, 0f, seconds);

            var spriteType = UiFxSprite.Platinum;
            var spriteValue = 0;
            // A bucks-only reward shows the bucks sprite with its value; any other reward shows
            // the platinum amount taken from its resources.
            if (reward.type == Cost.CostType.BucksOnly) 
            {
                spriteType = UiFxSprite.Bucks;
                spriteValue = reward.value;
            }
            else
            {
                spriteValue = reward.resources[PlayerProfile.ResourceType.Platinum];
            }
            gui.fx.AddFx(spriteType, spriteValue, view.sequenceRewardPos);
        }

        public void UpdateReward()
        {
            var reward = logic.sequenceReward;
            // The reward shows only during the cooldown and only when one exists.
            view.sequenceRewardOn = laneQuest.state == LaneQuestState.WaitForNewQuests && reward != null;
            if(reward != null)
            {
                view.sequenceReward = reward;
                // Each time a reward is present, its destruction is scheduled again for 3 seconds
                // later.
                logic.DestroyRewardInSeconds(3f);
            }
        }
        /// <summary>
        /// Non-null while a refresh is pending, so repeated schedule calls in one frame start only
        /// one coroutine.
        /// </summary>
        private IEnumerator updateQuestViewJob = null;
        private void ScheduleUpdateQuestView()
        {
            if (updateQuestViewJob == null)
            {
                updateQuestViewJob = UpdateQuestViewJob();
                if (updateQuestViewJob != null)
                {
                    StartCoroutine(updateQuestViewJob);
                }
            }
        }

        IEnumerator UpdateQuestViewJob()
        {
            // wait one frame before update
            // enyone can plan to change logic data in same frame
            // this is heavy call
            yield return null;

            try
            {
                // Runs before the view is built so that a finished cooldown switches state first
                // and the view shows the new state.
                logic.FinishCooldownStateIfCan();

                // Each quest is Claimed if claimed, otherwise Progress if sportsmen are missing,
                // otherwise Ready.
                var laneNames = laneQuest.GetQuestList()
                    .Select((q) => q.Claimed ? LaneQuestNameItem.QuestState.Claimed
                                    : logic.GetSportsmenShortage(q) > 0 ? LaneQuestNameItem.QuestState.Progress
                                    : LaneQuestNameItem.QuestState.Ready)
                    .ToArray();

                // The progress display is hidden during the cooldown.
                view.progressOn = laneQuest.state != LaneQuestState.WaitForNewQuests;
                view.progress = logic.progress;

                UpdateReward();

                var item = selectedQuest;
                if (selectedQuest != null)
                {
                    SportLaneQuestInfoViewData questInfoViewData = new SportLaneQuestInfoViewData(item, logic.sportsmanManager, laneQuest)
                    {
                        isBuyButtonInteractable = !logic.isTutorialQuest
                    };

                    // Names are listed in the tutorial and while progress accumulates, and hidden
                    // during the cooldown, where the bubble reports the last outcome instead.
                    switch (laneQuest.state)
                    {
                        case LaneQuestState.Tutorial:
                            view.SetQuestNames(laneQuest.GetQuestList().Select(q => Loc.Get(q.questTypeId)).ToArray(), selectedQuestIndex);
                            questInfoViewData.bubbleText = Loc.Get("laneQuestLetsdoit");
                            break;
                        case LaneQuestState.ProgressAccumulation:
                            view.SetQuestNames(laneQuest.GetQuestList().Select(q => Loc.Get(q.questTypeId)).ToArray(), selectedQuestIndex);
                            questInfoViewData.bubbleText = Loc.Get("laneQuestEventsDuration");
                            break;
                        case LaneQuestState.WaitForNewQuests:
                            view.HideQuestNames();
                            // The bubble text depends on whether the last progress accumulation
                            // failed.
                            questInfoViewData.bubbleText = laneQuest.isLastProgressAccumulationFailed ? Loc.Get("laneQuestFailedInTime") : Loc.Get("laneQuestSuccesfulyParticipated");
                            break;
                    }

                    view.SetQuestComplete(laneNames);
                    view.SetQuestInfo(questInfoViewData);
                    UpdateBoardPlanks();
                    UpdateOverheadUI();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // Cleared after the catch, so a failed refresh still lets the next schedule call run.
            updateQuestViewJob = null;
        }

        /// <summary>
        /// Each plank gets tween index 0, 1 or 2. Index 1 means all sportsmen are present and index
        /// 2 means some are missing; both apply only in the tutorial or progress accumulation. For
        /// example, a quest short by 3 during progress accumulation gets 2.
        /// </summary>
        public void UpdateBoardPlanks()
        {
            if (laneQuest == null || questPlanksOnBoard == null)
            {
                return;
            }

            // When the feature is locked, every plank is reset to tween 0.
            var hasAccessToJob = logic.canUseMyFeature;

            var quests = laneQuest.GetQuestList();

            // Without a board, questPlanksOnBoard is null and nothing is updated above.
            for (var i = 0; i < questPlanksOnBoard.Length; i++)
            {
                var plank = questPlanksOnBoard[i];

                if (plank != null)
                {
                    if (hasAccessToJob)
                    {
                        // Planks beyond the number of quests have no item and get tween 0.
                        var item = (i >= quests.Count) ? null : quests[i];

                        var tween = 0;

                        if (item != null)
                        {
                            var shortage = logic.GetSportsmenShortage(item);
                            var hasAllSportsmen = (shortage <= 0);

                            tween = ((laneQuest.state == LaneQuestState.ProgressAccumulation) || (laneQuest.state == LaneQuestState.Tutorial))
                                ? (hasAllSportsmen ? 1 : 2)
                                : 0;

                            // A completed quest always goes back to tween 0, whatever its
                            // shortage.
                            if (item.Completed)
                            {
                                tween = 0;
                            }
                        }
                        
                        plank.RunTween(tween);
                    }
                    else
                    {
                        plank.RunTween(0);
                    }
                }
            }
        }

        private void UpdateOverheadUI()
        {
            if (overheadIcon != null)
            {
                if (overheadIcon.icon != null)
                {
                    var canUseJob = logic.canUseMyFeature;

                    // The icon's data is applied only when the feature is usable; otherwise the
                    // icon is just deactivated.
                    if (canUseJob == true)
                    {
                        var data = new OverheadUIDataBuildings()
                        {
                            state = (laneQuest.state == LaneQuestState.WaitForNewQuests) 
                                        ? OverheadUIDataBuildings.State.LaneQuestComplete 
                                        : OverheadUIDataBuildings.State.LaneQuestOn,
                        };

                        data.ApplyData(overheadIcon.instance);    
                    }
                    overheadIcon.icon.gameObject.SetActive(canUseJob);
                }
            }
        }

        private void OnExerciseFinished()
        {
            UpdateBoardPlanks();
            UpdateOverheadUI();
        }

        private void OnOverheadUIClick()
        {
            // Uses the same gating as a click on the board in the city.
            OnShowByCityClick();
        }
    }
}
