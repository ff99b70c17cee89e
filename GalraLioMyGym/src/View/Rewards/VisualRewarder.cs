/*
 * An injected IVisualRewarder that forwards every call to the scene's VisualRewarderView. The view
 * is found once, after injection, by the PostConstruct Init; if no such view exists then, calls
 * fail on a null view.
 */
using System;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
	public class VisualRewarder : IVisualRewarder
	{
		private VisualRewarderView view;

		[PostConstruct]
		public void Init()
		{
			view = GameObject.FindObjectOfType<VisualRewarderView>();
		}
		public void GiveRewardWithParticles(RewardOptions options, Action<RewardOptions> OnCompleted)
		{
			view.GiveRewardWithParticles(options, OnCompleted);
		}

		public void ShowRewardsPopup(Vector3 position, params Reward[] rewards)
		{
			view.ShowRewardsPopup(position, rewards);
		}

		public void ShowParticlesExplosion(Reward reward, Vector3 position)
		{
			view.ShowParticlesExplosion(reward, position);
		}

		public RewardVisualOptions PrepareVisualOptionsFor(Reward reward)
		{
			return view.PrepareVisualOptionsFor(reward);
		}
	}
}
