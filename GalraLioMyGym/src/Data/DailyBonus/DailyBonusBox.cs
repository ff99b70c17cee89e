/*
 * Draws daily bonus rewards by weight: a box sums its rewards' dropRate values, rolls a number
 * below that sum, and walks the list adding rates until the running total passes the roll. A
 * reward builds a fresh Cost on every read. It treats the text "Coins" and "Bucks" as currencies
 * and any other text as a storable type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
    public class DailyBonusBox
    {
        public List<DailyBonusReward> rewards = new List<DailyBonusReward>();

        public DailyBonusReward randomReward
        {
            get { return GetRandomReward(); }
        }

        private DailyBonusReward GetRandomReward()
        {
            var weight = 0;

            foreach (var reward in rewards)
                weight += reward.dropRate;

            // Integer Range excludes its maximum, so with rates 10 and 30 a roll of 25 skips the
            // first reward (total 10) and picks the second (total 40).
            var rnd = UnityEngine.Random.Range(0, weight);
            var cur = 0;

            foreach (var reward in rewards)
            {
                cur += reward.dropRate;
                if (cur > rnd)
                    return reward;
            }
            Debug.LogError("DailyBonusReward ACHTUNG!!!");
            return null;
        }
    }

    public class DailyBonusReward
    {
        public int boxId;
        public int dropRate;
        public int countMin;
        public int countMax;

        [CSVName("reward")]
        public string _reward;
        public Cost reward
        {
            get
            {
                return GetReward();
            }
        }

        [CSVName("")]
        private Cost GetReward()
        {
            if (_reward == "Coins")
            {
                return new Cost(Cost.CostType.CoinsOnly, randomCount, 0);
            }
            else if (_reward == "Bucks")
            {
                return new Cost(Cost.CostType.BucksOnly, randomCount, 0);
            }
            else
                return new Cost(Storable.AsStorableType(_reward), randomCount);
        }

        private int randomCount
        {
            get
            {
                // The +1 makes countMax reachable: min 2 and max 4 yield 2, 3 or 4.
                return UnityEngine.Random.Range(countMin, countMax + 1);
            }
        }
    }
}
