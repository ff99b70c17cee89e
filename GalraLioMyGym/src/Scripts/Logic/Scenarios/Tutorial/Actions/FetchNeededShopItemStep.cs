/*
 * Each update orders LazyCollectionPlaceholder objects by local x. Once enough exist, it stores
 * the one at ItemIndex in Goal and raises FinishEvent.
 */
using HutongGames.PlayMaker;
using System;
using UnityWeld.Binding;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	public class FetchNeededShopItemStep : TutorialStep
	{
		public FsmGameObject Goal;
		public FsmInt ItemIndex;
		public FsmEvent FinishEvent;

		public override void OnUpdate()
		{
			base.OnUpdate();

			var placeholders = GameObject.FindObjectsOfType<LazyCollectionPlaceholder>();
			List<LazyCollectionPlaceholder> items = placeholders?.OrderBy(p => p.transform.localPosition.x).ToList();

			// For example, ItemIndex 2 needs at least three placeholders; with only two, the step
			// returns and retries next frame.
			if (items == null || items.Count < this.ItemIndex.Value + 1)
			{
				return;
			}

			this.Goal.Value = items[this.ItemIndex.Value].gameObject;
			this.Fsm.Event(this.FinishEvent);
		}
	}
}
