/*
 * A target that flying rewards head for. CanAccept matches the reward type, and for currency
 * rewards also requires the currency type to be listed in currencyTypes. OnAnimationStart records
 * the current position as GoalPosition and drops all earlier OnAnimationCompleted handlers, so
 * handlers must be subscribed after calling it. FinishAnimation raises the event. Punch plays a
 * scale tween shaped by scaleCurve.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
	public class RewardGoal : MonoBehaviour
	{
		[SerializeField, EditorAssigned]
		protected RewardType type;

		[SerializeField, EditorAssigned]
		[Tooltip("Used only for Currency type of reward")]
		protected CurrencyType[] currencyTypes;

		[SerializeField, EditorAssigned, Range(0.05f, 1f)]
		protected float time = 1f;

		[SerializeField, EditorAssigned]
		protected AnimationCurve scaleCurve;

		[SerializeField, EditorAssigned, Range(1f, 2f)]
		protected float scale;

		public virtual bool IsHidden => false;

		public Vector3 GoalPosition { get; protected set; }

		public event Action<RewardOptions> OnAnimationCompleted;

		public bool CanAccept(Reward reward)
		{
			bool result;
			if (reward.Type != this.type)
			{
				result = false;
			}
			else
			{
				if (reward is CurrencyReward cr)
				{
					result = !this.currencyTypes.Contains(cr.CurrencyType) ? false : true;
					return result;
				}
				result = true;
			}
			return result;
		}

		public virtual void Punch()
		{
			// isTweening counts any tween on this object, so punches that overlap a running tween
			// are dropped.
			if (!LeanTween.isTweening(gameObject))
			{
				LeanTween.scale(gameObject, Vector3.one * scale, time).setEase(scaleCurve);
			}
		}

		public virtual void OnAnimationStart()
		{
			this.GoalPosition = transform.position;
			this.OnAnimationCompleted = null;
		}

		public void FinishAnimation(RewardOptions rewardOptions)
		{
			this.OnAnimationCompleted?.Invoke(rewardOptions);
		}

		public virtual void Init()
		{
		}
	}
}
