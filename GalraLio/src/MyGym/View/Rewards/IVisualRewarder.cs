/*
 * Shows rewards visually: grants a reward with particles and calls back with its options when
 * done, shows a rewards popup or a particle explosion at a world position, and prepares visual
 * options for a reward.
 */
using System;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
	public interface IVisualRewarder
	{
		void GiveRewardWithParticles(RewardOptions options, Action<RewardOptions> OnCompleted);

		void ShowRewardsPopup(Vector3 position, params Reward[] rewards);

		void ShowParticlesExplosion(Reward reward, Vector3 position);

		RewardVisualOptions PrepareVisualOptionsFor(Reward reward);
	}
}
