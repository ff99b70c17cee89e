/*
 * Injected service form of the reward visuals: once constructed, it finds the VisualRewarderView
 * in the scene and forwards every call to it.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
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
            // Runs once after injection; a view added to the scene later is not picked up, and
            // with none present the forwarded calls have no view to reach.
            view = Object.FindObjectOfType<VisualRewarderView>();
        }

        public void GiveRewardWithParticles(RewardOptions options)
        {
            view.GiveRewardWithParticles(options);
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
