/*
 * Each update, orders the lazy collection placeholders by local x and, once there are enough to
 * reach ItemIndex, stores that one in Goal and sends FinishEvent. It does not call Finish itself.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
        /// <summary>
        /// Fetches shop item of exact index.
        /// </summary>
		public class FetchNeededShopItemStep : TutorialStep
		{
				public FsmGameObject Goal;
				public FsmInt ItemIndex;
				public FsmEvent FinishEvent;

                public override void OnUpdate()
                {
                        base.OnUpdate();

                        LazyCollectionPlaceholder[] place = UnityEngine.Object.FindObjectsOfType<LazyCollectionPlaceholder>();
                        List<LazyCollectionPlaceholder> items = place?.OrderBy(p => p.transform.localPosition.x).ToList();
            
                        // Needs ItemIndex + 1 items: for index 2, three placeholders must exist.
                        if (items != null && items.Count >= ItemIndex.Value + 1)
                        {
                            Goal.Value = items[ItemIndex.Value].gameObject;
                            Fsm.Event(FinishEvent);
                        }
                }
		}
}
