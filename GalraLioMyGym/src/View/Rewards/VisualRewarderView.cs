/*
 * Turns rewards into on-screen effects: icons flying to a matching goal, a popup listing rewards,
 * or a particle burst. PrepareVisualOptionsFor is the shared step: it builds the amount text and
 * applies the first matching serialized options item. Start sorts the scene's RewardGoals into
 * visible and hidden lists and calls Init on each, so goal lookups depend on Start having run.
 * Screen points are converted through cam into this RectTransform's local space before anything is
 * placed.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI;
using GalraLio.Utils;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.View.Rewards
{
	public class VisualRewarderView : strange.extensions.mediation.impl.View, IVisualRewarder
	{
		[SerializeField, InspectorHelpers.ReorderableList, EditorAssigned, Header("Animation")]
		protected List<RewardOptionsItem> rewards;

		[EditorAssigned, InspectorHelpers.ReorderableList, SerializeField]
		protected List<CurrencyOptionsItem> currencies;

		[EditorAssigned, Header("Prefabs")]
		[SerializeField]
		protected FlyingRewardItem flyingItemPrefab;

		[SerializeField, EditorAssigned]
		protected ParticleSystem explosionPrefab;

		[SerializeField, EditorAssigned]
		protected RewardsPopUp popUpPrefab;

		[SerializeField, EditorAssigned]
		protected Camera cam;

		private List<RewardGoal> goals;

		private List<RewardGoal> hiddenGoals;

		protected override void Start()
		{
			base.Start();
			// FindObjectsOfType returns only active objects, so goals inactive at Start are never
			// registered.
			var allRewardGoals = FindObjectsOfType<RewardGoal>().ToList();
			goals = allRewardGoals.Where(goal => !goal.IsHidden).ToList();
			hiddenGoals = allRewardGoals.Where(goal => goal.IsHidden).ToList();

			foreach (RewardGoal goal in allRewardGoals)
			{
				goal.Init();
			}
		}

		public void GiveRewardWithParticles(RewardOptions options, Action<RewardOptions> onCompleted)
		{
			Reward reward = options.Reward;
			RewardVisualOptions visualOptions = PrepareVisualOptionsFor(reward);
			// Takes the first visible goal that accepts the reward; if there is none, or it is
			// inactive in the hierarchy, the first accepting hidden goal is tried.
			RewardGoal rewardGoal = (from candidate in goals
										where candidate.CanAccept(reward)
										select candidate).FirstOrDefault();
			Vector2 startPoint = CanvasPoint(options.Particles.Position);

			if (rewardGoal == null || !rewardGoal.gameObject.activeInHierarchy)
			{
				rewardGoal = (from candidate in hiddenGoals
								where candidate.CanAccept(reward)
								select candidate).FirstOrDefault();
			}
			// With no goal or no icons to fly, the callback runs at once so callers still go on.
			if (rewardGoal == null || visualOptions.ParticlesCount <= 0)
			{
				if (onCompleted != null)
				{
					onCompleted(options);
				}
				return;
			}
			// OnAnimationStart clears earlier handlers, so the subscription must come after it.
			rewardGoal.OnAnimationStart();
			rewardGoal.OnAnimationCompleted += delegate (RewardOptions t)
			{
				if (onCompleted != null)
				{
					onCompleted(t);
				}
			};
			// The index sets each icon's stagger delay, and only index 0 reports completion.
			for (int i = 0; i < visualOptions.ParticlesCount; i++)
			{
				FlyingRewardItem flyingRewardItem = UnityEngine.Object.Instantiate(flyingItemPrefab, base.transform, false);
				flyingRewardItem.transform.localPosition = startPoint;
				flyingRewardItem.SetSprite(visualOptions.Icon);
				flyingRewardItem.Init(rewardGoal, i, options);
				flyingRewardItem.Go();
			}
		}

		public void ShowRewardsPopup(Vector3 position, params Reward[] rewards)
		{
			RewardsPopUp popup = UnityEngine.Object.Instantiate(popUpPrefab, base.transform, false);
			popup.transform.localPosition = CanvasPoint(position);
			// Each reward gets its own visual options. Hide starts at once, and the popup is
			// destroyed when its move tween completes.
			popup.Init(rewards.Select(reward => new KeyValuePair<Reward, RewardVisualOptions>(reward, PrepareVisualOptionsFor(reward))).ToList());
			popup.Hide(() =>
			{
				Destroy(popup.gameObject);
			});
		}

		public void ShowParticlesExplosion(Reward reward, Vector3 position)
		{
			RewardVisualOptions options = PrepareVisualOptionsFor(reward);
			ParticleSystem particleSystem = UnityEngine.Object.Instantiate(explosionPrefab, position, Quaternion.identity);
			var emission = particleSystem.emission;
			// The prefab's rate curve is evaluated at NormalizedAmount and set as the emission
			// rate, so larger rewards emit according to that curve.
			emission.rateOverTime = emission.rateOverTime.Evaluate(options.NormalizedAmount);
			var renderer = particleSystem.GetComponent<UnityEngine.Renderer>();
			renderer.material = options.ParticlesMaterial;
		}

		private Vector2 CanvasPoint(Vector3 screenPoint)
		{
			Vector2 localPoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(this.GetComponent<RectTransform>(), screenPoint, cam, out localPoint);
			return localPoint;
		}

		public RewardVisualOptions PrepareVisualOptionsFor(Reward reward)
		{
			// A prefix of "+" with amount 5 gives "+5".
			RewardVisualOptions rewardVisualOptions = new RewardVisualOptions
			{
				AmountText = String.Format("{0}{1}", reward.RewardPrefix, reward.Amount)
			};
			OptionsItem optionsItem;
			// Currency rewards match by currency type and all others by reward type. With no
			// match, the defaults stay: zero particles and no icon, so GiveRewardWithParticles
			// calls back at once.
			if (reward is CurrencyReward cr)
			{
				optionsItem = currencies.FirstOrDefault(item => item.Type == cr.CurrencyType);
			}
			else
			{
				optionsItem = rewards.FirstOrDefault(item => item.Type == reward.Type);
			}
			optionsItem?.Apply(rewardVisualOptions, reward);
			return rewardVisualOptions;
		}
	}
}
