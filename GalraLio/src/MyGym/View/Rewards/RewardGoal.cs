/*
 * A scene target that reward animations are aimed at. CanAccept filters rewards by type and, for
 * currencies, by a configured currency list. OnAnimationStart records the target position before a
 * flight begins, and Punch plays a one-off scale bounce. IsHidden marks goals that
 * VisualRewarderView uses only as a fallback when no visible goal fits.
 */
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.View.Rewards.Animation;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    public class RewardGoal : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        protected RewardType type;

        [SerializeField, EditorAssigned, Tooltip("Used only for Currency type of reward")]
        protected Logic.Currencies.CurrencyType[] currencyTypes;

        [SerializeField, EditorAssigned]
        protected AnimationCurve scaleCurve;

        [SerializeField, Range(1f, 2f), EditorAssigned]
        protected float scale;

        [SerializeField, Range(0.05f, 1f), EditorAssigned]
        protected float time = 1f;

        public virtual bool IsHidden => false;

        public Vector3 GoalPosition { get; protected set; }

        /// <summary>
        /// The reward type must match first; a currency reward must also have its currency listed
        /// in currencyTypes, while other reward kinds skip that check.
        /// </summary>
        public bool CanAccept(Reward reward)
        {
            if (reward.Type != type)
            {
                return false;
            }

            if (reward is Logic.Rewards.Types.CurrencyReward currencyReward)
            {
                if (!currencyTypes.Contains(currencyReward.CurrencyType))
                {
                    return false;
                }
            }

            return true;
        }

        public virtual void Punch()
        {
            // While any tween runs on this object a new punch is dropped, so rapid calls do not
            // stack scale tweens.
            if (LeanTween.isTweening(gameObject))
            {
                return;
            }

            LeanTween.scale(gameObject, Vector3.one * scale, time).setEase(scaleCurve);
        }

        public virtual void OnAnimationStart()
        {
            // GoalPosition holds the position as of the latest call; later moves of the goal are
            // not reflected until the next call.
            GoalPosition = transform.position;
        }

        public virtual void Init()
        {
        }
    }
}
