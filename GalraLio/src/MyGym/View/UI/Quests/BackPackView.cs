/*
 * Runs the backpack reward sequence. StartBackpackOpening stores the quest and starts the open
 * animation. Animation events then show the rewards, the glow and, after a delay, the claim
 * button. A claim click claims the quest, slides the backpack off to the right and raises
 * AnimationOver once the slide ends. The progress methods fill the slider and switch on idle when
 * the value reaches 1. StartBackpackOpening must run before the opened event or a claim, because
 * both read the stored quest.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Quests
{
	public class BackPackView : UIGenericMonoBehaviour
	{
		private const string AnimatorIdleStateName = "isIdleActive";
		private const string AnimatorOpenStateName = "isAtOpenState";
		private const string AnimatorTapTriggerName = "tap";
		private const string GlowTrigger = "isGlowActive";

		[SerializeField]
		protected Animator presentAnimator;
		[EditorAssigned, SerializeField]
		protected Button claimButton;
		[SerializeField, EditorAssigned]
		protected Animator glow;
		[SerializeField, EditorAssigned]
		protected QuestRewardView rewardsView;
		[SerializeField, EditorAssigned]
		protected Slider backpackProgress;
		
		private Logic.Quests.DailyQuest.DailyQuest questToClaim;

		public event Action AnimationOver = () => { };
		
		private void SetIdleState(bool isActive)
		{
			// Parameter writes are dropped until the animator is initialised.
			if (!presentAnimator.isInitialized)
			{
				return;
			}

			presentAnimator.SetBool(AnimatorIdleStateName, isActive);
		}

		[Binding]
		public void StartBackpackOpening(Logic.Quests.DailyQuest.DailyQuest quest)
		{
			SetIdleState(true);
			questToClaim = quest;
			presentAnimator.SetBool(AnimatorOpenStateName, true);
		}

		[UsedImplicitly]
		public void OnBackpackOpenedEvent()
		{
			rewardsView.gameObject.SetActive(true);
			rewardsView.SetRewards(questToClaim.Reward, false);
			// The claim button appears 1.5 seconds after the rewards and fades in over 0.2
			// seconds.
			DOVirtual.DelayedCall(1.5f, () =>
			{
				claimButton.gameObject.SetActive(true);
				claimButton.GetComponent<CanvasGroup>().FadeIn(0.2f);
			});
		}

		[UsedImplicitly]
		public void ShowGlow()
		{
			glow.gameObject.SetActive(true);
			glow.SetBool(GlowTrigger, true);
		}

		[UsedImplicitly]
		public void OnClaimClicked()
		{
			// A click after claiming returns here, so Claim runs at most once per quest.
			if (questToClaim.Claimed)
			{
				return;
			}

			questToClaim.Claim();
			glow.SetBool(GlowTrigger, false);
			presentAnimator.transform.parent.DOLocalMoveX(1300, 1).OnComplete(() =>
			{
				AnimationOver();
			});
			claimButton.gameObject.SetActive(false);
			rewardsView.gameObject.SetActive(false);
		}

		[Binding]
		public void OnCannotOpenBackpack()
		{
			presentAnimator.SetTrigger(AnimatorTapTriggerName);
		}

		[Binding]
		public void OnBackpackLoaded(float value)
		{
			backpackProgress.value = value;
			
			// The comparison is exact, so 0.9999 does not set idle.
			if (value.Equals(1f))
			{
				SetIdleState(true);
			}
		}

		[Binding]
		public void OnBackpackUpdated(float value)
		{
			backpackProgress.DOValue(value, 1);
			
			if (value.Equals(1f))
			{
				SetIdleState(true);
			}
		}
	}
}
