/*
 * Shows several rewards in one popup, then animates it away. Init fills the prefab's own element
 * with the first reward and clones that element for each further reward. Hide moves the popup up
 * by offset while fading it out over time. Every element shrinks to zero during the last
 * scaleDownTime seconds of that fade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using InspectorHelpers;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;

namespace GalraLio.MyGym.View.Rewards
{
	[RequireComponent(typeof(CanvasGroup))]
	public class RewardsPopUp : MonoBehaviour
	{
		[SerializeField, EditorAssigned, Range(0.1f, 5f)]
		protected float time = 1f;

		[SerializeField, EditorAssigned, Range(0f, 0.3f)]
		protected float scaleDownTime = 0.2f;

		[EditorAssigned, SerializeField, Header("Animation")]
		protected AnimationCurve moveCurve;

		[EditorAssigned, SerializeField]
		protected AnimationCurve alphaCurve;

		[EditorAssigned, SerializeField]
		protected GameObject element;

		[SerializeField, EditorAssigned]
		protected float offset = 10f;

		private List<GameObject> elements = new List<GameObject>();

		public void Init(List<KeyValuePair<Reward, RewardVisualOptions>> rewards)
		{
			Vector3 pos = transform.position;
			// Needs at least one reward; an empty list throws on this index.
			KeyValuePair<Reward, RewardVisualOptions> pair = rewards[0];
			AddReward(element, pair.Key, pair.Value);
			for (int i = 1; i < rewards.Count; i++)
			{
				AddReward(Instantiate(element, transform), rewards[i].Key, rewards[i].Value);
			}
			// The popup is hidden, then reactivated after 0.05 s at the position read at the start
			// of Init.
			gameObject.SetActive(false);

			DOVirtual.DelayedCall(0.05f, () =>
			{
				transform.position = pos;
				gameObject.SetActive(true);
			});
		}

		private GameObject AddReward(GameObject go, Reward reward, RewardVisualOptions visuals)
		{
			// Fills the first Image and first Text found under the element.
			go.GetComponentInChildren<Image>().sprite = visuals.Icon;
			go.GetComponentInChildren<Text>().text = visuals.AmountText;
			this.elements.Add(go);
			return go;
		}

		public void Hide(Action onComplete)
		{
			// onComplete is attached to the move tween, which runs for the same time as the fade.
			LeanTween.moveLocalY(gameObject, transform.GetComponent<RectTransform>().localPosition.y + offset, time)
				.setOnComplete(onComplete)
				.setEase(LeanTweenType.easeOutQuad);
			LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 0f, time)
				.setEase(alphaCurve);
			foreach (GameObject go in elements)
			{
				LeanTween.scale(go, Vector3.zero, scaleDownTime)
					.setDelay(time - scaleDownTime);
			}
		}
	}
}
