/*
 * Presenter tying DailyQuestManager to the gui.dailyQuests window. The constructor wires view
 * callbacks. UpdateContent rebuilds the quest list, keeps a selection and shows main-quest
 * progress, and UpdateDynamicValues runs on live updates to refresh timer titles and the skip
 * price. OnItemSelected fills the detail area (description, rewards, objective panel) and records
 * selectedQuest, which UpdateDynamicValues reads. Claim and skip clicks change logic state and
 * then call UpdateContent. List positions double as quest indices, so view item idx must match the
 * order of logic.quests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationQuestsDaily : BasePresentationNested<DailyQuestManager, PresentationQuests>
    {
        /// <summary>
        /// Dispatched with the count of new quests. It is filled by the parent's injection after
        /// construction, so the constructor must not use it.
        /// </summary>
        [Inject]
        public DailyQuestsCountUpdated DailyQuestsCountUpdated { get; set; }

        private readonly DailyQuestView view;
        /// <summary>
        /// Reads logic.quests on every access, so indices here track the manager's current list.
        /// </summary>
        private List<DailyQuestLogic> quests => logic.quests;
        /// <summary>
        /// Set in OnItemSelected and read in UpdateDynamicValues to price skipping that quest's
        /// timer.
        /// </summary>
        private DailyQuestLogic selectedQuest;

        public PresentationQuestsDaily(DailyQuestManager logic, PresentationQuests parentFacade) : base(logic, parentFacade)
        {
            view = gui.dailyQuests;

            view.OnUpdateContentOnShow_Callback = UpdateContent;
            view.onClaimClickCallback = OnClaimClick;
            view.questsNamesList.OnItemSelected_Callback = OnItemSelected;
            view.onLiveUpdateCallback = UpdateDynamicValues;
            view.onSkipClickCallback += OnSkipClick;
            view.genericView.SetActiveChildren("objectivesGrid", true);
            view.genericView.SetButtonCallback("dailyBonus", gui.dailyBonus.Show);
            view.genericView.SetButtonCallback("ad", OpenShopAd);
            // When the reward jump animation ends, the fake storage button is suspended again and
            // the present returns to its default parent. This undoes what OnClaimClick sets up for
            // the main quest.
            view.resourcesJumpAnimationFinish.AddListener(() =>
            {
                gui.hud.Get<FakeStorageHudButton>().IsSuspended = true;
                view.SetPresentDefaultParent();
            });
            // Hiding the window also re-suspends the fake storage button.
            view.OnHideHandler.AddListener(() =>
            {
                gui.hud.Get<FakeStorageHudButton>().IsSuspended = true;
            });

        }

        /// <summary>
        /// Called from OnClaimClick before the backpack animation, which flies toward this button.
        /// The listeners in the constructor suspend it again.
        /// </summary>
        private void UpdateFakeStorageBtn()
        {
            gui.hud.Get<FakeStorageHudButton>().IsSuspended = false;
        }

        public void OpenShopAd()
        {
            // The ad result comes back through OnAdsShowFinished.
            parent.shopInteractionProvider.ShowRewardedAd(OnAdsShowFinished);
        }

        public bool IsVideoAdAvailable()
        {
            return parent.shopInteractionProvider.IsRewardedVideoAvailable();
        }

        private void OnAdsShowFinished(bool result, Cost reward)
        {
            // The reward is confirmed only when the ad reported success and carried a reward.
            if (result && reward != null)
            {
                parent.shopInteractionProvider.ConfirmAdReward(reward);
            }
        }

        public void UpdateContent()
        {
            int questsCount = quests.Count;

            // With no quests only 0 is dispatched; list items, selection and progress are left as
            // they were.
            if (questsCount == 0)
            {
                DailyQuestsCountUpdated.Dispatch(0);
                return;
            }

            gui.hud.RequestUpdateHUD();
            DailyQuestsCountUpdated.Dispatch(logic.NewQuests());

            // Called before rows are filled so row i shows quests[i] in the order the manager
            // settles on.
            logic.CheckItemsOrder();

            view.questsNamesList.UpdateItemsCount(questsCount);

            for (int i = 0; i < questsCount; i++)
            {
                var quest = quests[i];
                var viewItem = gui.dailyQuests.questsNamesList.items[i];

                viewItem.idx = i;
                
                // The first row gets Title as a localization key; every other row gets it as plain
                // text.
                if (i == 0)
                {
                    viewItem.localizationKey = quest.Title;
                }
                else
                {
                    viewItem.title = quest.Title;
                }
                
                viewItem.SetState(GetViewStateForQuest(quest));
            }

            // The first row is never left selected. If nothing or row 0 is selected, the selection
            // moves to row 1; with three quests and row 0 selected, row 1 ends up selected.
            if (gui.dailyQuests.questsNamesList.selectedItem == null || (gui.dailyQuests.questsNamesList.selectedItem == gui.dailyQuests.questsNamesList[0]))
            {
                gui.dailyQuests.questsNamesList.SetSelectedItem(gui.dailyQuests.questsNamesList[1], false);
            }


            // If the selection is still empty, row 0 is selected. Otherwise OnItemSelected is run
            // directly so the detail area matches the current selection after the rebuild.
            if (gui.dailyQuests.questsNamesList.selectedItem == null && gui.dailyQuests.questsNamesList.items.Count > 0)
            {
                gui.dailyQuests.questsNamesList.SetSelectedItem(gui.dailyQuests.questsNamesList.items[0], false);
            }
            else
            {
                OnItemSelected(gui.dailyQuests.questsNamesList.selectedItem);
            }

            var mainQuest = quests.FirstOrDefault(q => q.DailyQuestType == DailyQuestType.DailyQuest);
            if (mainQuest != null)
            {
                // Multiplying by 1f forces float division: 3 done of 5 gives 0.6, not 0.
                var progress = mainQuest.IterationsDone * 1f / mainQuest.IterationsGoal;
                view.SetMainQuestProgress(progress);

                view.SetPresentIdleState(mainQuest.Completed);
            }
            else
            {
                Debug.LogError("Can't find daily quest inn  quests scope and update it state. Update skipped.");
            }
        }

        /// <summary>
        /// Checked in order: a non-empty RefreshTime means Waiting even for completed quests, then
        /// Completed, then New or Idle.
        /// </summary>
        private DailyQuestViewItem.DailyQuestViewItemState GetViewStateForQuest(DailyQuestLogic quest)
        {
            if (!string.IsNullOrEmpty(quest.RefreshTime))
            {
                return DailyQuestViewItem.DailyQuestViewItemState.Waiting;
            }
            if (quest.Completed)
            {
                return DailyQuestViewItem.DailyQuestViewItemState.Completed;
            }
            return quest.IsNew ? DailyQuestViewItem.DailyQuestViewItemState.New : DailyQuestViewItem.DailyQuestViewItemState.Idle;
        }

        private void UpdateDynamicValues()
        {
            // A count mismatch means the list is stale, so it is fully rebuilt instead.
            if (view.questsNamesList.items.Count == quests.Count)
            {
                for (int i = 0; i < view.questsNamesList.items.Count; i++)
                {
                    var quest = quests[i];
                    var viewItem = view.questsNamesList.items[i];

                    // Quests with a timer get their title replaced by RefreshTime in a colour tag.
                    // This overwrites the title set in UpdateContent.
                    if (quest.Timer != null)
                    {
                        viewItem.title = string.Format("<color=#0178A2FF>{0}</color>", quest.RefreshTime);
                    }
                }

                // The skip price is shown only for the selected quest once it is claimed and has a
                // timer. The price comes from its whole seconds left.
                if (selectedQuest != null &&
                    selectedQuest.Claimed &&
                    selectedQuest.Timer != null)
                {
                    view.SetSkipCost(DynamicPrice.GetSkipCost((int)selectedQuest.Timer.secondsToFinish));
                }
            }
            else
            {
                UpdateContent();
            }
        }

        private void OnItemSelected(UIBaseViewListItem viewItem)
        {
            // Cleared first so a non-quest item leaves no quest selected.
            selectedQuest = null;

            if (viewItem is DailyQuestViewItem questViewItem) //clicked on another quest from list
            {
                var quest = quests[questViewItem.idx];
                selectedQuest = quest;
                // A save is requested only while the quest is still new, ahead of WasSeen.
                if (quest.IsNew)
                {
                    logic.SaveLazily();
                }
                quest.WasSeen();
                questViewItem.SetState(GetViewStateForQuest(quest));

                // Quests in cooldown show the localized cooldown text instead of their subtitle.
                view.SetTextDescription(!string.IsNullOrEmpty(quest.RefreshTime) ? Loc.Get("dailyQuestCooldownDescription") : quest.SubTitle);
                // Sent again because viewing the quest may change how many count as new.
                DailyQuestsCountUpdated.Dispatch(logic.NewQuests());

                if (quest != null)
                {
                    gui.dailyQuests.claimed = quest.Claimed;
                    SetViewTimerIfNeed(quest);
                    var rewards = new List<SportQuestRewardViewData>();

                    // The main quest shows its repair resource sprite beside the coin amount and
                    // its reward resource sprite beside the experience amount. Other quests use
                    // the plain coin and experience sprites.
                    if (quest.DailyQuestType == DailyQuestType.DailyQuest)
                    {
                        rewards.Add(new SportQuestRewardViewData
                        {
                            icon = SingletonResource<GUICollections>.instance.GetSprite(quest.GetRepairResource()),
                            countTxt = quest.Reward.coins.ToString()
                        });
                        rewards.Add(new SportQuestRewardViewData
                        {
                            icon = SingletonResource<GUICollections>.instance.GetSprite(quest.RewardResource),
                            countTxt = quest.Reward.experience.ToString()
                        });
                    }
                    else
                    {
                        rewards.Add(new SportQuestRewardViewData
                        {
                            icon = SingletonResource<GUICollections>.instance.GetSpriteCoins(),
                            countTxt = quest.Reward.coins.ToString()
                        });
                        rewards.Add(new SportQuestRewardViewData
                        {
                            icon = SingletonResource<GUICollections>.instance.GetSpriteExp(),
                            countTxt = quest.Reward.experience.ToString()
                        });
                    }
                    view.SetRewards(rewards);
                    // Claiming is offered only for a completed quest that is not yet claimed.
                    gui.dailyQuests.canClaim = quest.Completed && !quest.Claimed;
                    ShowQuestInfo(quest);
                    view.SetForceShowSkipAnimationState(true);
                }
                else
                {
                    Debug.LogError("PresentationQuestsDaily: Can't find quest related to view item");
                }
            }
            else
            {
                // A non-quest item sets the view to claimed.
                gui.dailyQuests.claimed = true;
            }
        }

        private void SetViewTimerIfNeed(DailyQuestLogic quest)
        {
            // Unclaimed quests get no timer. A claimed quest without a timer only logs an error.
            if (!quest.Claimed) return;

            if (quest.Timer != null)
            {
                view.SetTimer(quest.Timer);
            }
            else
            {
                Debug.LogErrorFormat("DailyQuest: Quest '{0}' is claimed but it's timer is null...", quest.DailyQuestType);
            }
        }

        private void ShowQuestInfo(DailyQuestLogic quest)
        {
            var genericView = gui.dailyQuests.genericView;

            // Shows the grid and hides all its children, so each case below turns on just the
            // panel for its quest type.
            genericView.SetActive("objectivesGrid", true);
            genericView.SetActiveChildren("objectivesGrid", false);
            switch (quest.DailyQuestType)
            {
                case DailyQuestType.Exercise:
                    // Sprites are looked up by the exercise's icon and tier indices into the GUI
                    // collections.
                    var exerciseSprite = SingletonResource<GUICollections>.instance.exerciseSpritesList.array[quest.Exercise.icon];
                    var exerciseTierSprite =
                        SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array[quest.Exercise.tier];
                    genericView.SetActive("exercise", !quest.Claimed);
                    genericView.SetSprite("exerciseIcon", exerciseSprite);
                    genericView.SetSprite("exerciseTier", exerciseTierSprite);
                    genericView.SetText("exerciseProgress", FormatQuestProgress(quest));
                    genericView.SetActive("exerciseCompleted", quest.Completed);
                    break;

                case DailyQuestType.ExerciseTier:
                    var levelSprite = SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array[quest.RelatedId];
                    genericView.SetActive("tier", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetActive("tierTier", true);
                    genericView.SetSprite("tierTier", levelSprite);
                    genericView.SetText("tierProgress", FormatQuestProgress(quest));
                    genericView.SetActive("tierCompleted", quest.Completed);
                    break;

                case DailyQuestType.ExerciseTotal:
                    genericView.SetActive("tier", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetActive("tierTier", false);
                    genericView.SetText("tierProgress", FormatQuestProgress(quest));
                    genericView.SetActive("tierCompleted", quest.Completed);
                    break;

                case DailyQuestType.Stats:
                    var statSprite = SingletonResource<GUICollections>.instance.stateSpritesList
                        .array[GUICollections.GetIconIdxForExerciseType(
                            (ExerciseType) quest.RelatedId)];
                    genericView.SetActive("stats", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetSprite("statsIcon", statSprite);
                    genericView.SetText("statsProgress", FormatQuestProgress(quest));
                    genericView.SetActive("statsCompleted", quest.Completed);
                    break;
                case DailyQuestType.Equipment:
                    genericView.SetActive("equipment", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetText("equipmentProgress", FormatQuestProgress(quest));
                    genericView.SetActive("equipmentCompleted", quest.Completed);
                    var iconSprite = SingletonResource<GUICollections>.instance.exerciseSpritesList
                        .array[logic.GetFirstExercise(quest.Equipment).icon];
                    genericView.SetSprite("equipmentIcon", iconSprite);
                    break;
                case DailyQuestType.VisitorQuest:
                    genericView.SetActive("visitor", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetText("visitorProgress", FormatQuestProgress(quest));
                    genericView.SetActive("visitorCompleted", quest.Completed);
                    break;
                case DailyQuestType.ClaimDailyReward:
                    genericView.SetActive("dailyBonus", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetActive("dailyBonusCompleted", quest.Completed);
                    // The bonus button opens the daily bonus window only while it is available; a
                    // null callback removes the action.
                    if (logic.IsAvailableDailyBonus())
                    {
                        genericView.SetButtonCallback("dailyBonus", gui.dailyBonus.Show);
                    }
                    else
                    {
                        genericView.SetButtonCallback("dailyBonus", null);
                    }

                    break;
                case DailyQuestType.VideoAd:
                    genericView.SetActive("ad", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetActive("adCompleted", quest.Completed);
                    // The ad button works only when a rewarded video is available and the quest is
                    // not yet completed.
                    genericView.GetComponent<UnityEngine.UI.Button>("ad").interactable = IsVideoAdAvailable() && !quest.Completed;
                    break;
                case DailyQuestType.DailyQuest:
                    genericView.SetActive("dailyQeust", !quest.Claimed);
                    genericView.SetActive("attentionIcon", quest.Claimed);
                    genericView.SetText("dailyQuestProgress", FormatQuestProgress(quest));
                    genericView.SetActive("dailyQuestCompleted", quest.Completed);
                    break;
                default:
                    // An unlisted quest type throws after the grid children were already hidden.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnSkipClick(DailyQuestViewItem item)
        {
            var quest = quests[item.idx];
            if (logic.SkipQuest(quest))
            {
                // After a successful skip the timer is advanced one second past its end so it
                // counts as finished.
                quest.Timer.FastForward(quest.Timer.secondsToFinish + 1);
            }

            UpdateContent();
        }

        private void OnClaimClick(DailyQuestViewItem item)
        {
            if (item == null)
            {
                return;
            }

            // Out-of-range indices are ignored without a refresh.
            if (quests.Count <= item.idx || item.idx < 0)
            {
                return;
            }

            var quest = quests[item.idx];

            bool questIsClaimed = false;
            // Incomplete quests are ignored without a refresh.
            if (!quest.Completed)
            {
                return;
            }
            if (logic.CanClaimQuest(quest))
            {
                // For the main quest, the window hides, the present is reparented to the GUI root
                // and the fake storage button is unsuspended. Then the backpack animation runs
                // from the repair and reward sprites toward that button.
                if (quest.DailyQuestType == DailyQuestType.DailyQuest)
                {
                    view.SetPresentParent(gui.transform);
                    view.Hide();
                    UpdateFakeStorageBtn();
                    var costSprite = SingletonResource<GUICollections>.instance.GetSprite(quest.GetRepairResource());
                    var resourceSprite = SingletonResource<GUICollections>.instance.GetSprite(quest.RewardResource);
                    view.InitBackPackAnimation(costSprite, resourceSprite,
                                           gui.hud.Get<FakeStorageHudButton>().transform);
                }

                quest.Claim();
                questIsClaimed = true;
            }
            else
            {
                // When CanClaimQuest refuses, a full-storage warning is shown and the quest stays
                // unclaimed.
                parent.playerProfileInteractionProvider.WarnStorageIsFull(true);
            }

            // The list is refreshed before the skip animation state is set, so a claimed quest
            // shows its new state first.
            UpdateContent();
            if (questIsClaimed)
            {
                view.SetForceShowSkipAnimationState(false);
                view.ActivateDelayedSkipShowing();
            }
        }

        private String FormatQuestProgress(DailyQuestLogic quest)
        {
            // The inner Format gives e.g. "3/5"; that text has no braces, so the outer Format
            // returns it unchanged.
            return String.Format(String.Format("{0}/{1}", quest.IterationsDone, quest.IterationsGoal));
        }
    }
}
