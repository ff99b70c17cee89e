/*
 * Animates the wheel: Spin asks the wheel logic for the winning index, then a coroutine rotates
 * this transform around Z along a randomly chosen animation curve, snaps to the final angle and
 * dispatches the spin-finished signal with that index. The spinning flag makes a second Spin call
 * a no-op while a spin is running. The angle per item is derived from wheelSize in Start.
 */
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Facades;
using UnityEngine;

namespace GalraLio.MyGym.View.WheelOfFortune
{
	public class SpinWheel : strange.extensions.mediation.impl.View
	{
		[SerializeField]
		private int itemNumber;

		[SerializeField]
		private int wheelSize;

		[SerializeField]
		private List<AnimationCurve> animationCurves;

		private bool spinning;
		private float anglePerItem;
		private int randomTime;

        [Inject]
        public WheelOfFortuneSpinFinished WheelOfFortuneSpinFinished { get; set; }

        [Inject]
        public LogicWheelOfFortune WheelOfFortune { get; set; }


        protected override void Start()
		{
			base.Start();
			this.spinning = false;
			// With wheelSize 12 each item takes 30 degrees.
			this.anglePerItem = 360f / wheelSize;
		}

		public void Spin()
		{
			if (this.spinning)
				return;
			// With equal bounds this is always 1, so a spin lasts 2 seconds and makes two full
			// turns before reaching the item.
			randomTime = Random.Range(1, 1);
			this.itemNumber = this.WheelOfFortune.Spin();
			// Example: item 3 with 30 degrees per item gives -720 - 90 = -810 degrees.
			float maxAngle = -720 * randomTime - itemNumber * anglePerItem;
			StartCoroutine(this.SpinTheWheel(2 * randomTime, maxAngle));
		}

		IEnumerator SpinTheWheel(float time, float maxAngle)
		{
			spinning = true;

			float timer = 0.0f;
			//to calculate rotation
			float startAngle = transform.eulerAngles.z;
			// Subtracting the start angle makes the final rotation absolute: starting at 90 the
			// travel becomes -900, and the wheel still ends at -810.
			maxAngle = maxAngle - startAngle;

			var animationCurveNumber = Random.Range(0, animationCurves.Count);
			while (timer < time)
			{
				//to calculate rotation
				float angle = maxAngle * animationCurves[animationCurveNumber].Evaluate(timer / time);
				transform.eulerAngles = new Vector3(0.0f, 0.0f, angle + startAngle);
				timer += Time.deltaTime;
				yield return 0;
			}

			// Snaps to the exact target, since the last frame's sample can stop short of it.
			transform.eulerAngles = new Vector3(0.0f, 0.0f, maxAngle + startAngle);
			spinning = false;
            // Dispatched after spinning is cleared, so listeners may start another spin at once.
            WheelOfFortuneSpinFinished.Dispatch(this.itemNumber);
        }
	}
}
