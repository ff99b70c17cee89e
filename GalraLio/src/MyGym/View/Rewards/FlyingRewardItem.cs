/*
 * Animates one reward icon from its current position to a RewardGoal along a curved spline while
 * fading it in. On arrival it punches the goal, destroys itself and gives the reward if one was
 * attached. Callers set the sprite, optionally the reward, and Init, then call Go; the goal's
 * position is read when Go runs.
 */
using InspectorHelpers;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using GalraLio;

namespace GalraLio.MyGym.View.Rewards
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FlyingRewardItem : MonoBehaviour
    {
        [SerializeField, EditorAssigned] protected Image icon;
        [Tooltip("Total move time")]
        [SerializeField, EditorAssigned, Header("General"), Range(0.1f, 2f)] protected float time = 0.3f;
        [SerializeField, EditorAssigned, Header("Curves")] protected AnimationCurve moveCurve;
        [SerializeField, EditorAssigned] protected AnimationCurve alphaCurve;
        
        [Tooltip("Time between starts of single fx elements")]
        [SerializeField, EditorAssigned, Range(0.005f, 0.2f)] protected float delay;
        [Tooltip("Scale coefficient for each fx element")]
        [SerializeField, EditorAssigned, Range(0.1f, 1.3f)] protected float scale = 1;
        [MinMaxSlider(0f,50f),SerializeField, EditorAssigned] protected Vector2 deviationRange;

        private RewardGoal goal;
        private Reward reward;
        private int index;

        public void SetSprite(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        public void GiveRewardOnComplete(Reward reward)
        {
            this.reward = reward;
        }

        /// <summary>
        /// Call before Go; index multiplies delay to stagger the start.
        /// </summary>
        public void Init(RewardGoal goal, int index)
        {
            this.goal = goal;
            this.index = index;
        }

        public void Go()
        {
            var from = transform.position;
            // Keeps the item's own z, so only x and y move toward the goal.
            var to = new Vector3(goal.GoalPosition.x, goal.GoalPosition.y, from.z);
            // A random point inside a circle whose radius is drawn from deviationRange: with a
            // range of (10, 30) and a Random.value of 0.5 the radius is 20, so mid lies within 20
            // units of the start.
            var deviation = Random.insideUnitCircle * deviationRange.FromRange();

            transform.localScale = Vector3.one * scale;

            var mid = from + new Vector3(deviation.x, deviation.y);
            
            // LTSpline treats the end points as control points, so from and to are doubled to be
            // passed through. A delay of 0.05 with index 4 starts 0.2 s late.
            LeanTween.move(gameObject, new LTSpline(new Vector3[] { from, from, mid, to, to }), time)
                .setDelay(delay * index)
                .setEase(moveCurve)
                .setOnComplete(() =>
                {
                    // Destroy takes effect only at the end of the frame, so the closure still goes
                    // on to call Give after it.
                    goal.Punch();
                    Destroy(gameObject);
                    reward?.Give();
                });
            
            var cg = GetComponent<CanvasGroup>();
            
            // Alpha tweens from 0 to 1 without the move's start delay, so an item with a high
            // index shows up before it starts moving.
            cg.alpha = 0;
            
            LeanTween.alphaCanvas(cg, 1f, time)
                .setEase(alphaCurve);
        }
    }
}
