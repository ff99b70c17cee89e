/*
 * Grants rewards and keeps those waiting on particle animations in a saved dictionary, each keyed
 * by a fresh Guid string. GiveRewards injects each reward, shows an explosion if one is enabled,
 * and either gives the reward at once or stores it as delayed and hands it to the visual rewarder,
 * whose callback gives it and removes the entry. Entries still stored when the game next starts
 * are granted in OnGameStarted. The save model is created by InitDefaultData or replaced by
 * Deserialize, and Serialize returns that same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.FacadesBase;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.Rewards;

namespace GalraLio.MyGym.Logic.Rewards
{
    [SaveComponent("Rewarder")]
    public sealed class RewarderSaveModel : IComponentSave
    {
        /// <summary>
        /// Keys come from SaveDelayReward and values from RewardDataFactory, so each entry can be
        /// rebuilt into a reward after loading.
        /// </summary>
        public readonly Dictionary<string, RewardData> DelayRewards = new Dictionary<string, RewardData>();
    }
    
    public sealed class Rewarder : LogicComponent, IRewarder, IPersistent<RewarderSaveModel>
    {
        [Inject] public IVisualRewarder VisualRewarder { get; set; }
        [Inject] public IRewardDataFactory RewardDataFactory { private get; set; }
        
        private RewarderSaveModel _saveModel;
        
        public override void OnGameStarted(GameStartedData startedData)
        {
            base.OnGameStarted(startedData);
            
            // Stays null if neither InitDefaultData nor Deserialize has run.
            if (_saveModel == null) return;
            
            // The values are copied and the dictionary cleared before giving. An entry for which
            // the factory returns null is therefore dropped, and loaded rewards skip all visuals.
            var rewardDatas = new List<RewardData>(_saveModel.DelayRewards.Values.ToList());
            _saveModel.DelayRewards.Clear();
            
            foreach (var rewardData in rewardDatas)
            {
                var reward = RewardDataFactory.CreateReward(rewardData);
                if (reward == null) continue;

                // Give relies on the injected SaveRequested, so injection has to come first.
                Binder.injector.Inject(reward);
                reward.Give();
            }
            
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
        
        public void GiveReward(Reward reward)
        {
            GiveRewards(new List<RewardOptions> { new RewardOptions { Reward = reward } });
        }

        public void GiveReward(RewardOptions rewardOptions)
        {
            GiveRewards(new List<RewardOptions> { rewardOptions });
        }
        
        public void GiveRewards(params Reward[] rewards)
        {
            GiveRewards(rewards.Select(reward => new RewardOptions { Reward = reward }).ToList());
        }
        
        public void GiveRewards(List<RewardOptions> rewards)
        {
            foreach (var options in rewards)
            {
                // Every reward is given or queued before the popup is built.
                Binder.injector.Inject(options.Reward);
                GiveSingleReward(options);
            }
            
            // One popup covers all particle rewards at the first one's particle position. For
            // example, if the second and third of three rewards have particles, the popup appears
            // at the second's position and lists both.
            var optionsWithParticles = rewards.Where(options => options.Particles.Activated).ToList();
            if (optionsWithParticles.Any())
            {
                VisualRewarder.ShowRewardsPopup(
                    optionsWithParticles.First().Particles.Position,
                    optionsWithParticles.Select(options => options.Reward).ToArray());
            }
        }

        /// <summary>
        /// Requesting the save immediately persists the pending entry before its animation
        /// finishes.
        /// </summary>
        public string SaveDelayReward(Reward reward)
        {
            var id = Guid.NewGuid().ToString();
            _saveModel.DelayRewards.Add(id, RewardDataFactory.CreateData(reward));
            
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            
            return id;
        }
        
        public bool RemoveDelayReward(string id)
        {
            // Returns false for an unknown id, but a save is requested either way.
            var result = _saveModel.DelayRewards.Remove(id);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            return result;
        }
        
        /// <summary>
        /// With immediately set, both positions are emptied so GiveSingleReward calls Give
        /// directly. Otherwise the reward is stored again under a new id, which the particle
        /// callback removes. In both cases the original id is removed here, and the result says
        /// whether it was still present.
        /// </summary>
        public bool TryGiveDelayReward(string id, bool immediately)
        {
            if (!_saveModel.DelayRewards.TryGetValue(id, out var data))
                return false;

            var rewardOptions = new RewardOptions { Reward = RewardDataFactory.CreateReward(data) };
            if (immediately)
            {
                rewardOptions.Particles = OptionalPosition.Empty;
                rewardOptions.Explosion = OptionalPosition.Empty;
            }

            GiveReward(rewardOptions);

            return RemoveDelayReward(id);
        }

        private void GiveSingleReward(RewardOptions rewardOptions)
        {
            var reward = rewardOptions.Reward;
            
            if (rewardOptions.Explosion.Activated)
            {
                VisualRewarder.ShowParticlesExplosion(reward, rewardOptions.Explosion.Position);
            }

            // The default options have Particles activated, so GiveReward(Reward) defers the grant
            // until the particle callback.
            if (!rewardOptions.Particles.Activated)
            {
                reward.Give();
            }
            else
            {
                // The id is kept on the options so the callback knows which entry to remove.
                rewardOptions.DelayId = SaveDelayReward(rewardOptions.Reward);
                VisualRewarder.GiveRewardWithParticles(rewardOptions, GiveDelayReward);
            }
        }

        /// <summary>
        /// Called back by the visual rewarder once the particles finish, giving the reward and then
        /// deleting its stored entry.
        /// </summary>
        private void GiveDelayReward(RewardOptions options)
        {
            options.Reward.Give();

            RemoveDelayReward(options.DelayId);
        }

        /// <summary>
        /// Loads with high priority, and the remaining load hooks do nothing.
        /// </summary>
        public Priority LoadPriority => Priority.High;

        public void OnPreLoad()
        {
        }

        public void OnLoaded(bool success)
        {
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
        }
        
        public void OnLoadSkipped()
        {
        }
        
        public void InitDefaultData()
        {
            _saveModel = new RewarderSaveModel();
        }

        public RewarderSaveModel Serialize()
        {
            return _saveModel;
        }

        public bool Deserialize(RewarderSaveModel save)
        {
            // Always reports success and adopts the loaded instance as the live model.
            _saveModel = save;
            return true;
        }
    }
}
