/*
 * Turns a reward's amount into explosion strength, particle material and flying-particle count,
 * using one configured scaling rule.
 */
using System;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    [Serializable]
    public class OptionsItem
    {
        public int MaxExplosionWhen;
        public ParticlesCountType ParticlesCountType;
        public Material Particles;

        public virtual void Apply(RewardVisualOptions options, Reward reward)
        {
            // Amount relative to MaxExplosionWhen, clamped to 0..1: amount 50 with
            // MaxExplosionWhen 200 gives 0.25, and amount 300 gives 1.
            options.NormalizedAmount = Mathf.Clamp01((float) reward.Amount / MaxExplosionWhen);
            options.ParticlesMaterial = Particles;

            // A count type not listed here leaves ParticlesCount untouched, which is 0 on freshly
            // made options.
            switch (ParticlesCountType)
            {
                case ParticlesCountType.OneToOne:
                    options.ParticlesCount = reward.Amount;
                    break;
                case ParticlesCountType.Logarithmic:
                    // Log base 1.3, truncated, at least 1: amount 10 gives about 8.78, so 8.
                    options.ParticlesCount = Mathf.Max(1, (int) Mathf.Log(reward.Amount, 1.3f));
                    break;
                case ParticlesCountType.Pow:
                    // Amount 100 gives 1.7 × 3.98 ≈ 6.8, so 6; amount 0 gives 0.
                    options.ParticlesCount = (int) (1.7f * Mathf.Pow(reward.Amount, 0.3f));
                    break;
                case ParticlesCountType.DivideByTwo:
                    // Amount 7 gives 3; amount 1 gives 0, which is raised to 1.
                    options.ParticlesCount = Mathf.Max(1, reward.Amount / 2);
                    break;
            }
        }
    }
}
