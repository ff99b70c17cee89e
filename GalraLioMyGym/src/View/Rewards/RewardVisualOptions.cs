/*
 * RewardVisualOptions holds how a reward is shown. OptionsItem and its two subclasses are
 * serialized per-type settings whose Apply fills those options from a reward. The base Apply sets
 * the normalized amount, the particle material and the particle count. The reward subclass then
 * takes the icon from the resource for Resources rewards, or its own sprite otherwise, and the
 * currency subclass looks the icon up by currency type.
 */
using System;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI;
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

	[Serializable]
	public class OptionsItem
	{
		public int MaxExplosionWhen;

		public ParticlesCountType ParticlesCountType;

		public Material Particles;

		public virtual void Apply(RewardVisualOptions options, Logic.Rewards.Reward reward)
		{
			// For example, amount 50 with MaxExplosionWhen 200 gives 0.25, and amount 300 clamps
			// to 1.
			options.NormalizedAmount = Mathf.Clamp01((float)reward.Amount / MaxExplosionWhen);
			options.ParticlesMaterial = Particles;
			switch (ParticlesCountType)
			{
				case ParticlesCountType.OneToOne:
					options.ParticlesCount = reward.Amount;
					break;
				case ParticlesCountType.Logarithmic:
					// Amount 100 gives log base 1.3 of about 17.55, truncated to 17; amount 1
					// gives 0, raised to 1.
					options.ParticlesCount = Mathf.Max(1, (int)Mathf.Log(reward.Amount, 1.3f));
					break;
				case ParticlesCountType.Pow:
					// Amount 100 gives 1.7 × 3.98 ≈ 6.77, truncated to 6; amount 1 gives 1, and
					// amount 0 gives 0.
					options.ParticlesCount = (int)(1.7f * Mathf.Pow(reward.Amount, 0.3f));
					break;
				case ParticlesCountType.DivideByTwo:
					// Integer division, so 7 gives 3 and 1 gives 0, raised to 1. Any other enum
					// value leaves ParticlesCount unchanged.
					options.ParticlesCount = Mathf.Max(1, reward.Amount / 2);
					break;
				case ParticlesCountType.ConstantTen:
					options.ParticlesCount = 10;
					break;
			}
		}
	}

	[Serializable]
	public class RewardOptionsItem : OptionsItem
	{
		public Logic.Rewards.RewardType Type;
		public Sprite Icon;

		public override void Apply(RewardVisualOptions options, Logic.Rewards.Reward reward)
		{
			base.Apply(options, reward);
			if (reward.Type == Logic.Rewards.RewardType.Resources)
			{
				options.Icon = Storable.GetIcon(((ResourcesReward)reward).Resource);
			}
			else
			{
				options.Icon = this.Icon;
			}
		}
	}

	[Serializable]
	public class CurrencyOptionsItem : OptionsItem
	{
		public Logic.Currencies.CurrencyType Type;

		public override void Apply(RewardVisualOptions options, Logic.Rewards.Reward reward)
		{
			base.Apply(options, reward);
			options.Icon = Icons.Currencies.IconByType(((CurrencyReward)reward).CurrencyType);
		}
	}
}
