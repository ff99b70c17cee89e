/*
 * Scene side of reward visuals. It builds display settings for each reward from two inspector
 * lists. It flies particle items from a screen point to a matching goal, with the reward granted
 * by the first item. It also shows short-lived reward popups and spawns particle explosions scaled
 * by reward size. Goals are collected once in Start, so goals created afterwards are never
 * considered.
 */
using System.Collections.Generic;
using System.Linq;
using InspectorHelpers;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.View.Rewards.Animation;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    public class VisualRewarderView : strange.extensions.mediation.impl.View, IVisualRewarder
    {
        [SerializeField]
        [EditorAssigned]
        [ReorderableList]
        [Header("Animation")]
        protected List<RewardOptionsItem> rewards;

        [EditorAssigned]
        [ReorderableList]
        [SerializeField]
        protected List<CurrencyOptionsItem> currencies;

        [Header("Prefabs")]
        [SerializeField, EditorAssigned] protected FlyingRewardItem flyingItemPrefab;
        [SerializeField, EditorAssigned] protected ParticleSystem explosionPrefab;
        [SerializeField, EditorAssigned] protected RewardsPopUp popUpPrefab;

        [EditorAssigned, SerializeField] protected Camera cam;

        private List<RewardGoal> goals;
        private List<RewardGoal> hiddenGoals;

        protected override void Start()
        {
            base.Start();
            // A single scene scan: visible goals are tried first and hidden ones only as a
            // fallback, and every goal gets Init here.
            var allGoals = FindObjectsOfType<RewardGoal>().ToList();
            goals = allGoals.Where(goal => !goal.IsHidden).ToList();
            hiddenGoals = allGoals.Where(goal => goal.IsHidden).ToList();

            foreach (var goal in allGoals)
            {
                goal.Init();
            }
        }

        public void GiveRewardWithParticles(RewardOptions options)
        {
            var reward = options.Reward;
            var visuals = PrepareVisualOptionsFor(reward);

            var rewardGoal = goals.FirstOrDefault(goal => goal.CanAccept(reward));
            var screenPoint = CanvasPoint(options.Particles.Position);

            // A visible goal whose object is inactive in the hierarchy is passed over in favour of
            // the first accepting hidden goal.
            if (rewardGoal == null || !rewardGoal.gameObject.activeInHierarchy)
            {
                rewardGoal = hiddenGoals.FirstOrDefault(goal => goal.CanAccept(reward));
            }

            // With no goal at all, or no particles to fly, the reward is granted at once, with no
            // animation.
            if (rewardGoal == null || visuals.ParticlesCount <= 0)
            {
                reward.Give();
                return;
            }

            // Records the goal position before any item is launched.
            rewardGoal.OnAnimationStart();

            // Each item starts at the converted canvas point with the reward icon and its own
            // index; only item 0 carries the reward, so it is granted once however many items fly.
            for (var i = 0; i < visuals.ParticlesCount; ++i)
            {
                var item = Instantiate(flyingItemPrefab, transform, false);
                item.transform.localPosition = screenPoint;
                item.SetSprite(visuals.Icon);
                item.Init(rewardGoal, i);

                if (i == 0)
                {
                    item.GiveRewardOnComplete(reward);
                }

                item.Go();
            }
        }

        public void ShowRewardsPopup(Vector3 position, params Reward[] rewards)
        {
            var popup = Instantiate(popUpPrefab, transform, false);
            popup.transform.localPosition = CanvasPoint(position);
            // Each reward gets its own visual options, kept in input order.
            popup.Init(rewards.Select(reward => new KeyValuePair<Reward, RewardVisualOptions>(reward, PrepareVisualOptionsFor(reward))).ToList());

            // Hide starts at once, and the popup is destroyed when its upward move completes.
            popup.Hide(() => Destroy(popup.gameObject));
        }

        public void ShowParticlesExplosion(Reward reward, Vector3 position)
        {
            var visuals = PrepareVisualOptionsFor(reward);
            // Spawned at the given position in world space with no parent, unlike the popups and
            // flying items, which are placed inside this canvas.
            var explosion = Instantiate(explosionPrefab, position, Quaternion.identity);

            {
                var emission = explosion.emission;
                // Samples the prefab's emission rate at the normalized amount and fixes the rate
                // to that value; for example, 0.25 reads the rate curve a quarter of the way
                // along.
                emission.rateOverTime = emission.rateOverTime.Evaluate(visuals.NormalizedAmount);

                var particleRenderer = explosion.GetComponent<Renderer>();
                // The material is null when no options entry matched the reward.
                particleRenderer.material = visuals.ParticlesMaterial;
            }
        }

        private Vector2 CanvasPoint(Vector3 screenPoint)
        {
            // Converts a screen point into this RectTransform's local space as seen through cam.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), screenPoint, cam,
                out var point);
            return point;
        }

        public RewardVisualOptions PrepareVisualOptionsFor(Reward reward)
        {
            // Amount text is always set; for example, amount 25 gives "+25".
            RewardVisualOptions options = new RewardVisualOptions {AmountText = $"+{reward.Amount}"};

            OptionsItem optionsItem;

            // Currency rewards are matched by currency type in the currencies list and all others
            // by reward type in the rewards list; the first matching entry wins.
            if (reward is Logic.Rewards.Types.CurrencyReward currencyReward)
            {
                optionsItem = currencies.FirstOrDefault(item => item.Type == currencyReward.CurrencyType);
            }
            else
            {
                optionsItem = rewards.FirstOrDefault(item => item.Type == reward.Type);
            }

            if (optionsItem == null)
            {
                // Without a matching entry only AmountText is set, so ParticlesCount stays 0 and
                // GiveRewardWithParticles grants the reward at once.
                return options;
            }

            optionsItem.Apply(options, reward);
            return options;
        }
    }
}
