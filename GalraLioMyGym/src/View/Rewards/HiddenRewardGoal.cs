/*
 * A RewardGoal kept inactive until a reward flies to it. OnAnimationStart slides parentObject in
 * from leftOffset units to the left and starts a coroutine that waits until hideTime, then slides
 * it back out. hideTime is the shared deadline: another animation start while the panel is shown,
 * or any Punch, can push it later. This keeps the panel up while items keep arriving.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using GalraLio.Utils;
using Time = GalraLio.Time;

namespace GalraLio.MyGym.View.Rewards
{
	public class HiddenRewardGoal : RewardGoal
	{
		[SerializeField, Range(0.05f, 1f), EditorAssigned]
		protected float showTime = 0.1f;

		[SerializeField, EditorAssigned]
		protected float leftOffset = 150f;

		[SerializeField, EditorAssigned]
		protected GameObject parentObject;

		private float showTimeAfterPunchSeconds = 0.7f;

		private float minimumShowTime = 2f;

		private float hideTime;

		public override bool IsHidden => true;

		public override void OnAnimationStart()
		{
			base.OnAnimationStart();
			if (this.parentObject.activeSelf)
			{
				// If the panel is already shown, the deadline is extended without starting another
				// coroutine, capped at 3 s from now: at time 10 with hideTime 11 it becomes
				// min(13, 13) = 13, and with hideTime 12 it is still 13.
				this.hideTime = Math.Min(Time.time + 3f, this.hideTime + this.minimumShowTime);
				return;
			}
			this.hideTime = Time.time + this.minimumShowTime;
			GoalPosition = transform.position;
			Vector3 localPosition = this.parentObject.transform.localPosition;
			this.parentObject.transform.localPosition = localPosition - Vector3.right * this.leftOffset;
			LeanTween.moveLocal(this.parentObject, localPosition, this.showTime);
			this.parentObject.SetActive(true);
			StartCoroutine(DelayedHideCoroutine());
		}

		public override void Init()
		{
			this.parentObject.SetActive(false);
		}

		public override void Punch()
		{
			base.Punch();
			// Keeps the panel up for at least 0.7 s after the latest punch.
			this.hideTime = Math.Max(Time.time + this.showTimeAfterPunchSeconds, this.hideTime);
		}

		private IEnumerator DelayedHideCoroutine()
		{
			while (Time.time <= this.hideTime)
			{
				yield return null;
			}
			if (!this.parentObject)
			{
				yield break;
			}
			// The resting position is captured before sliding out and restored after deactivation,
			// so the next show starts from the right place.
			Vector3 position = this.parentObject.transform.localPosition;
			LeanTween.moveLocal(this.parentObject, position - Vector3.right * this.leftOffset, this.showTime)
				.setOnComplete(delegate ()
				{
					if (!this.parentObject)
					{
						return;
					}
					this.parentObject.transform.localPosition = position;
					this.parentObject.SetActive(false);
				});
			yield break;
		}
	}
}
