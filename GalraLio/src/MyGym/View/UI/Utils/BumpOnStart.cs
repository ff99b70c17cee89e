/*
 * On Start, grows the object from zero to its current scale over time seconds. It uses an
 * overshooting ease and waits for a delay taken from the randomDelay range. When continueScaling
 * is set, the object then pulses to scaleValue and back forever, taking scaleTime for each half
 * cycle.
 */
using DG.Tweening;
using InspectorHelpers;
using JetBrains.Annotations;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Utils
{
	public class BumpOnStart : MonoBehaviour
	{
		[MinMaxSlider(0, 1), EditorAssigned, SerializeField]
		protected Vector2 randomDelay;
		
		[EditorAssigned, SerializeField]
		protected bool continueScaling;
		[EditorAssigned, SerializeField]
		protected float time = 0.3f;
		
		[EditorAssigned, SerializeField]
		protected float scaleValue = 1.1f;
		[EditorAssigned, SerializeField]
		protected float scaleTime = 0.7f;
		
		private void Start()
		{
			var tween = transform.DOScale(Vector3.zero, time)
				.From()
				.SetEase(Ease.OutBack)
				.SetDelay(randomDelay.FromRange());
			
			if (continueScaling)
			{
				tween.OnComplete(() =>
				{
					transform.DOScale(Vector3.one * scaleValue, scaleTime)
						.SetLoops(-1, LoopType.Yoyo);
				});
			}
		}
	}
}
