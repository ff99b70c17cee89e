/*
 * Each update, collects the bank item templates and, once exactly six are present, stores the one
 * at ItemIndex in Goal, sends FinishEvent and finishes.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
		public class FetchNeededBankItemStep : TutorialStep
		{
				public FsmGameObject Goal;
				public FsmInt ItemIndex;
				public FsmEvent FinishEvent;

				public override void OnUpdate()
				{
						base.OnUpdate();

						// Sorted highest y first, ties by smallest x, so index 0 is the top-left
						// item.
						List<Template> items = UnityEngine.Object.FindObjectsOfType<Template>()
								.Where(template => template.viewModelTypeName.Contains("BankItemViewModel"))
								.OrderByDescending(template => template.transform.position.y)
								.ThenBy(template => template.transform.position.x)
								.ToList();

						if (items.Count == 6)
						{
								Goal.Value = items[ItemIndex.Value].gameObject;
								Fsm.Event(FinishEvent);
								Finish();
						}
				}
		}
}
