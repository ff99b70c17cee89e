/*
 * Each update gathers every TutorialAnchor of the configured Type. With none, it retries next
 * frame; otherwise it stores one match in Result and finishes.
 */
using HutongGames.PlayMaker;
using System;
using GalraLio.MyGym.Logic.Tutorial.Anchors;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	public class FindObjectWithTutorialAnchorStep : TutorialStep
	{
		public TutorialAnchorType Type;
		public FsmGameObject Result;
		[HutongGames.PlayMaker.Tooltip("If there is more than one object found, take the top one")]
		public FsmBool OrderBySiblingIndex;

		public override void OnUpdate()
		{
			base.OnUpdate();
			var anchors = GameObject.FindObjectsOfType<TutorialAnchor>().Where(anchor => anchor.Type == Type).ToList();
			if (!anchors.Any())
			{
				return;
			}

			// The lowest sibling index, meaning the earliest child under its parent, is chosen
			// only when there are at least two matches and OrderBySiblingIndex is true. Otherwise
			// the first one found is taken.
			if (anchors.Count > 1 && OrderBySiblingIndex.Value)
			{
				this.Result.Value = anchors.OrderBy(anchor => anchor.transform.GetSiblingIndex()).First().gameObject;
				this.Finish();
			}
			else
			{
				Result.Value = anchors.First().gameObject;
				this.Finish();
			}
		}
	}
}
