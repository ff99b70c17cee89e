/*
 * Animates one reward icon from where it is spawned to a RewardGoal; Init must supply the goal,
 * the item's index and the options before Go is called. Go fades the icon in while LeanTween moves
 * it along a spline that bends through a randomly offset point. Each item waits delay times its
 * index, so a batch leaves in a stagger. On arrival each item punches the goal and destroys
 * itself. Only index 0 passes the RewardOptions to the goal's FinishAnimation, and it does so
 * once.
 */
using System;
using InspectorHelpers;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.View.UI;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Rewards
{
	[RequireComponent(typeof(CanvasGroup))]
	public class FlyingRewardItem : MonoBehaviour
	{
		[SerializeField, EditorAssigned, Header("General"), Range(0.1f, 2f), Tooltip("Total move time")]
		protected float time = 0.3f;

		[SerializeField, EditorAssigned, Range(0.1f, 1.3f), Tooltip("Scale coefficient for each fx element")]
		protected float scale = 1f;

		[SerializeField, EditorAssigned, Range(0.005f, 0.2f), Tooltip("Time between starts of single fx elements")]
		protected float delay;
	
		[SerializeField, EditorAssigned, MinMaxSlider(0, 50)]
		protected Vector2 deviationRange;

		[SerializeField, EditorAssigned, Header("Curves")]
		protected AnimationCurve moveCurve;

		[EditorAssigned, SerializeField]
		protected AnimationCurve alphaCurve;

		[EditorAssigned, SerializeField]
		protected Image icon;

		private RewardGoal goal;

		private int index;

		private RewardOptions _rewardOptions;

		public void SetSprite(Sprite sprite)
		{
			this.icon.sprite = sprite;
		}

		public void Init(RewardGoal goal, int index, RewardOptions rewardOptions)
		{
			this.goal = goal;
			this.index = index;
			this._rewardOptions = rewardOptions;
		}

		public void Go()
		{
			Vector3 position = transform.position;
			Vector3 target = new Vector3(goal.GoalPosition.x, goal.GoalPosition.y, position.z);
			Vector2 deviation = UnityEngine.Random.insideUnitCircle * deviationRange.FromRange();
			base.transform.localScale = new Vector3(scale, scale, scale);
			Vector3 startingPos = position + new Vector3(deviation.x, deviation.y);
			// LTSpline treats its outer points as control points, so position and target are
			// repeated to make the path begin and end on them.
			LeanTween.move(base.gameObject,
				new LTSpline(new[]
				{
					position,
					position,
					startingPos,
					target,
					target
				}),
					time)
				.setDelay(delay * index)
				.setEase(moveCurve)
				.setOnComplete(delegate ()
				{
					goal.Punch();
					Destroy(this.gameObject);
					// Destroy takes effect at the end of the frame, so this check still runs.
					// Clearing _rewardOptions keeps a repeated completion from reporting twice.
					if (index == 0)
					{
						if (this._rewardOptions == null)
							return;
						goal.FinishAnimation(this._rewardOptions);
						this._rewardOptions = null;
					}
				});
			var canvasGroup = GetComponent<CanvasGroup>();
			// Alpha starts at 0 and reaches 1 over the same time as the move, shaped by
			// alphaCurve.
			canvasGroup.alpha = 0f;
			LeanTween.alphaCanvas(canvasGroup, 1f, time)
				.setEase(this.alphaCurve);
		}
	}
}
