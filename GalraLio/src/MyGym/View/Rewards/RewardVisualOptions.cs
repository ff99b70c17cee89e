/*
 * Mutable bag of display settings for one reward: PrepareVisualOptionsFor sets AmountText and
 * OptionsItem.Apply fills the rest, while unset fields keep their defaults of 0 or null.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.View.UI.Icons;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    public class RewardVisualOptions
    {
        public float NormalizedAmount { get; set; }
        public int ParticlesCount { get; set; }
        public string AmountText { get; set; }

        public Sprite Icon { get; set; }
        public Material ParticlesMaterial { get; set; }
    }
}
