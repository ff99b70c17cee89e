/*
 * Hands out rewards, either granting them directly or routing them to visual particle effects.
 * Every GiveReward and GiveRewards overload wraps its input in RewardOptions and ends in the list
 * overload. That overload injects each reward, grants or animates it, then shows one popup for all
 * particle-enabled rewards. RewardOptions defaults both positions to the mouse, so a bare Reward
 * takes the particle path.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Tutorials;
using GalraLio.MyGym.View.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rewards
{
    public class Rewarder : IRewarder
    {
        [Inject]
        public IVisualRewarder VisualRewarder { get; set; }
        
        [Inject]
        public IInjectionBinder Binder { get; set; }
        
        public void GiveReward(Reward reward)
        {
            GiveRewards(new List<RewardOptions>() {new RewardOptions(){Reward = reward}});
        }

        public void GiveReward(RewardOptions rewardOptions)
        {
            GiveRewards(new List<RewardOptions> {rewardOptions});
        }

        public void GiveRewards(params Reward[] rewards)
        {
            GiveRewards(rewards.Select(reward => new RewardOptions {Reward = reward}).ToList());
        }
        
        public void GiveRewards(List<RewardOptions> rewards)
        {
            foreach (var rewardOptions in rewards)
            {
                // Injection comes first so the reward's injected properties, such as the signal
                // used by Give, are set before it is granted.
                Binder.injector.Inject(rewardOptions.Reward, false);
                GiveSingleReward(rewardOptions);
            }

            var particlesRewards = rewards.Where(options => options.Particles.Activated).ToList();
            if (particlesRewards.Any())
            {
                // A single popup covers all particle rewards and is placed at the first one's
                // particle position.
                VisualRewarder.ShowRewardsPopup(particlesRewards.First().Particles.Position, particlesRewards.Select(options => options.Reward).ToArray());
            }
        }

        private void GiveSingleReward(RewardOptions rewardOptions)
        {
            var reward = rewardOptions.Reward;
            // Without particles the reward is granted at once. With particles it is passed to the
            // visual rewarder, plus an explosion when that position is activated.
            if (rewardOptions.Particles.Activated == false)
            {
                reward.Give();
                return;
            }    
            VisualRewarder.GiveRewardWithParticles(rewardOptions);
            if (rewardOptions.Explosion.Activated)
            {
                VisualRewarder.ShowParticlesExplosion(reward, rewardOptions.Explosion.Position);
            }
        }
    }

    public class RewardOptions
    {
        public Reward Reward { get; set; }
        /// <summary>
        /// These defaults are evaluated each time a RewardOptions is created, capturing the mouse
        /// position at that moment.
        /// </summary>
        public OptionalPosition Particles { get; set; } = OptionalPosition.MouseScreenPosition;
        public OptionalPosition Explosion { get; set; } = OptionalPosition.MouseWorldPosition;
    }

    public class OptionalPosition
    {
        /// <summary>
        /// The private constructor limits creation to the static members, and each of them returns
        /// a new instance.
        /// </summary>
        private OptionalPosition() { }
        public static OptionalPosition Empty => new OptionalPosition();
        public static OptionalPosition MouseScreenPosition => new OptionalPosition() {Activated = true, Position = Input.mousePosition};
        public static OptionalPosition MouseWorldPosition
        {
            get
            {
                // Casts a ray from the main camera through the mouse onto a horizontal plane at
                // height 0.5. If the ray misses, Position stays at zero while Activated is still
                // true.
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                Plane plane = new Plane(Vector3.up, Vector3.up * 0.5f );
                float distance;
                Vector3 mousePosition = Vector3.zero;
                if (plane.Raycast(ray, out distance))
                {
                    mousePosition = ray.GetPoint(distance);
                }

                return new OptionalPosition()
                {
                    Activated = true,
                    Position = mousePosition
                };
            }
        }
        public static OptionalPosition AtPosition(Vector3 position) => new OptionalPosition() {Activated = true, Position = position};

        public bool Activated { get; set; }
        public Vector3 Position { get; set; }
    }
}
