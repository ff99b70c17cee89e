/*
 * Base class for lootboxes. A subclass generates rewards through Prepare, modifiers may then
 * change the Rewards list, and Claim marks the box as claimed once, signals it and hands the
 * rewards to a rewarder. MaxPrize changes how subclasses roll amounts through RndRange. Rewards
 * has no initial value, so generated boxes need Prepare before Claim, GetAmountOf or a modifier
 * touches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.context.api;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public abstract class Lootbox
    {
        public abstract LootboxType Type { get; }

        protected abstract IEnumerable<Reward> GenerateRewards();

        [global::Inject]
        public LootboxOpened LootboxOpened { get; set; }
        
        public List<Reward> Rewards { get; protected set; }
        public bool Claimed { get; private set; }
        public Action OnClaimed { get; set; }
        public string Source { get; set; }
        public bool MaxPrize { get; set; }
        public bool DoNotGiveRewardsOnClaim { get; set; }

        /// <summary>
        /// Repeated calls after the first do nothing. OnClaimed and the LootboxOpened signal fire
        /// before rewards are given. With DoNotGiveRewardsOnClaim set, the box is still marked
        /// claimed and signalled, but the rewarder gets nothing.
        /// </summary>
        public void Claim(IRewarder rewarder)
        {
            if (Claimed)
                return;

            Claimed = true;
            OnClaimed?.Invoke();
            // LootboxOpened is injected, so a box created without injection throws here after
            // Claimed is already set.
            LootboxOpened.Dispatch(this);

            if (DoNotGiveRewardsOnClaim)
            {
                return;
            }

            rewarder.GiveRewards(Rewards.ToArray());
        }

        public void Prepare()
        {
            // ToList runs the generator once and stores the result, so random rolls happen here
            // and not when Rewards is read later.
            Rewards = GenerateRewards().ToList();
        }

        /// <summary>
        /// Only the first currency reward of the matching type is counted, so two coin rewards of
        /// 15 and 30 report 15. A box with no such reward reports 0.
        /// </summary>
        public int GetAmountOf<T>() where T : ICurrency, new()
        {
            // A throwaway instance is created only to read the currency's type for the comparison.
            T type = new T();
            return Rewards.FirstOrDefault(r => r is CurrencyReward reward && reward.CurrencyType == type.Type)?.Amount ?? 0;
        }

        public void ApplyModifier(LootboxModifier modifier)
        {
            modifier.ApplyTo(this);
        }

        /// <summary>
        /// Returns one of eight storable types, taking the first item after the list is shuffled.
        /// </summary>
        protected Storables.StorableType RandomExpand()
        {
            var storables = new List<Storables.StorableType>
            {
                new Storables.Brick(),
                new Cement(),
                new Ruler(),
                new Storables.Drill(),
                new Saw(),
                new ProductionHelmet(),
                new Ink(),
                new Hammer()
            };
            storables.Shuffle();
            return storables.First();
        }

        protected int RndRange(int min, int max)
        {
            // Unity's integer Random.Range excludes its upper bound, so max + 1 makes max
            // reachable; RndRange(1, 2) returns 1 or 2, and with MaxPrize it returns 2 without
            // rolling.
            return MaxPrize ? max : Random.Range(min, max + 1);
        }
    }
}
