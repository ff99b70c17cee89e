/*
 * Drives the lane-quest window. Awake builds the quest-name, objective, next-objective and reward
 * sub-lists and wires the close, name-selection and skip-cooldown callbacks. SetQuestInfo switches
 * between a cooldown panel (next objectives plus skip cost) and a normal panel (objectives,
 * rewards, duration timer), keeping the skippable and timer that Update reads every frame to
 * refresh the countdown and skip-cost texts. SetQuestNames, SetSelectedQuest and SetQuestComplete
 * manage the row of name tabs.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using Assets = GalraLio.MyGym.Core.Assets.SingletonResource<GalraLio.MyGym.View.UI.GUICollections>;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;

namespace GalraLio.MyGym.View.UI.Quests
{
    public class SportLaneQuestView : UIBaseView
	{
		public delegate void OnQuestSelectedDelegate(int questIndex);
		public OnQuestSelectedDelegate onQuestSelected;
		public System.Action onByCompleteButtonPressed;    
	    public override WindowType Type => new SportLaneQuest();
	    /// <summary>
	    /// Write-only properties: assigning forwards the value to the generic view element with the
	    /// given key, and nothing can be read back.
	    /// </summary>
	    public System.Action onClaimButtonPressed { set => genericView.SetButtonCallback("claimButton", value); }
	    public System.Action onHelpButtonPressed { set => genericView.SetButtonCallback("helpButton", value); }
	    public float progress { set => genericView.SetSliderValue("sliderProgress", value); }
	    public bool progressOn { set => genericView.SetActive("sliderProgress", value); }
	    public CanvasGroup sequenceRewardCanvas => genericView.GetComponent<CanvasGroup>("sequenceRewardOn");
	    public Vector2 sequenceRewardPos => genericView.GetTransform("sequenceRewardImage", false).position;
	    public bool sequenceRewardOn { set => genericView.SetActive("sequenceRewardOn", value); }
	    public Reward sequenceReward { set => SetReward(value);}
	    
	    private LaneQuestNamesList _namesList;
	    private LaneQuestObjectivesList _objectivesList;
	    private LaneQuestObjectivesList _nextObjectivesList;
	    private LaneQuestRewardsList _rewardsList;

	    /// <summary>
	    /// Set by SetQuestInfo; until then it is null and UpdateSkipCost writes nothing.
	    /// </summary>
	    private ISkippable _skippable;
	    
	    public UnityEvent onOpen = new Button.ButtonClickedEvent();
	    public UnityEvent onSkipCooldown = new UnityEvent();

	    private CostViewSubList _cooldownCostView;
	    
	    public Color normalQuestNameColor;
	    public Color claimedQuestNameColor;

	    private int SequenceRewardValue { set => genericView.SetText("sequenceReward", value.ToString()); }
	    private Sprite SequenceRewardImage { set => genericView.SetSprite("sequenceRewardImage", value);}
		
	    /// <summary>
	    /// Only the normal branch of SetQuestInfo assigns this; the cooldown branch leaves it as it
	    /// was and hides the timer text instead.
	    /// </summary>
	    private TimerFloat _timer;
	    
	    private void SetReward(Reward reward)
	    {
		    // Every reward that is not a CurrencyReward gets the platinum icon; both cases show
		    // reward.Amount.
		    if(reward is CurrencyReward)
		    {
			    SequenceRewardImage = Assets.instance.GetSpriteBucks();
			    SequenceRewardValue = reward.Amount;
		    }
		    else
		    {		    
			    SequenceRewardImage = Icons.Currencies.IconByType(CurrencyType.Platinum);
			    SequenceRewardValue = reward.Amount;
		    }
	    }

	    protected void Awake()
        {
            base.Awake();
			// Each list is built under the transform with the given key from the given item
			// resource path; both objective lists use the same item path.
			_namesList        = UIViewSubListFactory<LaneQuestNamesList, LaneQuestNameItem>.CreateUiList(genericView.GetTransform("questNamesRoot", false), "UI/ListViewItems/QuestNameItem");
		    _objectivesList   = UIViewSubListFactory<LaneQuestObjectivesList, LaneQuestObjectiveItem>.CreateUiList(genericView.GetTransform("objectivesRoot", false), "UI/ListViewItems/QuestObjectiveItem");
		    _nextObjectivesList = UIViewSubListFactory<LaneQuestObjectivesList, LaneQuestObjectiveItem>.CreateUiList(genericView.GetTransform("nextObjectivesRoot", false), "UI/ListViewItems/QuestObjectiveItem");
		    _rewardsList      = UIViewSubListFactory<LaneQuestRewardsList, LaneQuestRewardItem>.CreateUiList(genericView.GetTransform("rewardsRoot", false), "UI/ListViewItems/QuestRewardItem");
		    _cooldownCostView = genericView.GetComponent<CostViewSubList>("cooldownCostView");
		    
			genericView.SetButtonCallback("btnClose", delegate{
				OnClosedByUserClick_Callback?.Invoke();
				Hide();
			});	
	    
		    // onQuestSelected is invoked without a null check, so it must be assigned before a
		    // name tab is clicked.
		    _namesList.OnItemSelected_Callback += v=>onQuestSelected.Invoke(v.idx);

		    genericView.SetButtonCallback("skipCooldownButton", () => onSkipCooldown.Invoke());
        }

	    public void SetQuestInfo(SportLaneQuestInfoViewData viewData)
	    {
		    // Stored before branching so that UpdateSkipCost, called below and from Update, sees
		    // the current skippable.
		    _skippable = viewData.skippable;
			
		    if (viewData.showCooldownQuestInfo)
		    {
			    _nextObjectivesList.SetObjectives(viewData);
			    // Explicit cast: the skippable must also implement ITimedProcess, otherwise this
			    // throws InvalidCastException.
			    _cooldownCostView.Mediator.SetView((ITimedProcess)_skippable);

			    genericView.SetActive("laneQuestTimerPanel", false);
			    genericView.SetActive("laneQuestTimer", false);
			    
			    // UpdateSkipCost only writes while cooldownQuestViewPanel is already active; that
			    // panel is switched on further down, so if it was inactive the next Update fills
			    // in the cost.
			    UpdateSkipCost();
		    }
		    else
		    {
			    SetRewardsVisibility(viewData.isRewardsHidden);
		
			    _objectivesList.SetObjectives(viewData);
			    _rewardsList.SetReward(viewData);    
			    
			    // Kept so that Update can redraw the countdown every frame.
			    _timer = viewData.DurationTimer;
			    
			    genericView.SetActive("laneQuestTimerPanel", true);
			    genericView.SetActive("laneQuestTimer", true);
		    }
		    
		    // Applied in both branches; e.g. with showCooldownQuestInfo true the cooldown panel
		    // shows while the name tabs and the normal panel are hidden.
		    genericView.SetText("selectedQuestName", viewData.questName);
		    genericView.SetActive("claimButton", viewData.isClaimButtonEnabled);
		    genericView.SetActive("helpButton", false);
		    genericView.SetActive("completeLabel", viewData.isCompletedLabelShown);
		    genericView.SetActive("buttonsPlaceholder", !viewData.isCompletedLabelShown);
		    genericView.SetActive("skipCooldownButton", true);
		    genericView.SetText("characterTextBubble", viewData.bubbleText);
		    genericView.SetText("laneQuestsHeader", viewData.laneQuestHeaderText);
		    genericView.SetText("cooldownResultDescription", viewData.cooldownResultDescription);
		    genericView.SetActive("cooldownQuestViewPanel", viewData.showCooldownQuestInfo);
		    genericView.SetActive("questNamesRoot", !viewData.showCooldownQuestInfo);
		    genericView.SetActive("normalQuestViewPanel", !viewData.showCooldownQuestInfo);
		    
		    // The claim button's tween runs only while the quest is complete.
		    genericView.GetComponent<LeanTweenTransform>("claimButton").enabled = viewData.isCompleted;
	    }
	    
	    void SetRewardsVisibility(bool isRewardsHidden)
	    {
		    genericView.SetActive("rewardsRoot", !isRewardsHidden);
		    genericView.SetActive("rewardsLabel", !isRewardsHidden);
	    }

	    /// <summary>
	    /// Always keeps 5 tabs: names beyond the fifth are ignored. With 3 names and
	    /// selectedQuestIndex 1, tabs 0 and 2 become Active, tab 1 Selected, tabs 3 and 4 Inactive.
	    /// An index matching no name leaves nothing selected.
	    /// </summary>
	    public void SetQuestNames(string[] names, int selectedQuestIndex)
	    {
		    genericView.SetActive("questNamesRoot", true);
		    
		    // always shows 5 quest names
		    _namesList.UpdateItemsCount(5);
		    
		    for (var i = 0; i < _namesList.Count(); i++)
		    {
			    // Every tab, inactive ones included, gets its position as idx, which the selection
			    // callback reports.
			    _namesList[i].idx = i;
			    
			    if (i < names.Length)
			    {
				    _namesList[i].panelState = (i == selectedQuestIndex) ? LaneQuestNameItem.PanelState.Selected : LaneQuestNameItem.PanelState.Active;
				    _namesList[i].questName = names[i];
				}
			    else
				    _namesList[i].panelState = LaneQuestNameItem.PanelState.Inactive;
		    }
	    }

	    /// <summary>
	    /// Returns false and changes nothing if the target tab is Inactive; otherwise it selects
	    /// that tab and leaves Inactive tabs untouched.
	    /// </summary>
	    public bool SetSelectedQuest(int index)
	    {
		    if (_namesList[index].panelState == LaneQuestNameItem.PanelState.Inactive)
			    return false;

		    for (var i = 0; i < _namesList.Count(); i++)
		    {
			    if (_namesList[i].panelState == LaneQuestNameItem.PanelState.Inactive)
				    continue;

			    _namesList[i].panelState = (i == index) ? LaneQuestNameItem.PanelState.Selected : LaneQuestNameItem.PanelState.Active;
		    }
		    
		    return true;
	    }
	    
	    public void SetQuestComplete(LaneQuestNameItem.QuestState[] states)
	    {
		    // Bounded by the shorter of the two, so with 7 states and 5 tabs only the first 5
		    // states are applied.
		    for (var i = 0; i < Mathf.Min(states.Length, _namesList.Count()); i++)
		    {
			    _namesList[i].questState = states[i];
			    _namesList[i].questNameColor = states[i] == LaneQuestNameItem.QuestState.Claimed ? claimedQuestNameColor : normalQuestNameColor;
		    }
	    }

	    protected override void OnShow()
		{
			onOpen.Invoke();
			base.OnShow();
		}
		
        [UsedImplicitly]
		private void Update()
		{
			UpdateTimerPanel();
			UpdateSkipCost();
        }

		private void UpdateSkipCost()
		{
		    // A null SkipCost or FitBucks result shows "0".
		    if (_skippable != null && genericView.GetActive("cooldownQuestViewPanel"))
				genericView.SetText(
					"skipCooldownCost",
					_skippable.SkipCost?.FitBucks()?.Amount.ToString() ?? "0");
		}

	    void UpdateTimerPanel()
	    {
		    // No timer exists until SetQuestInfo has run the normal branch, so the text stays as
		    // it is.
		    if (_timer == null)
			    return;

		    genericView.SetText("laneQuestTimer", PrintHelper.GetTimeString(_timer.TimeSpan));
	    }
	    
	    public void HideQuestNames()
	    {
		    genericView.SetActive("questNamesRoot", false);
	    }
    }
}
