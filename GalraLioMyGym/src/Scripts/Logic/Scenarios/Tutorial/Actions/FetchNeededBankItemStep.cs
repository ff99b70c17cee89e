/*
 * Each update collects UnityWeld templates bound to a BankItemViewModel type. It orders them from
 * the top row down and then left to right.
 */
using HutongGames.PlayMaker;
using System;
using UnityEngine;
using System.Linq;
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

			var templates = UnityEngine.Object.FindObjectsOfType<Template>().Where(template => template.ViewModelTypeName.Contains("BankItemViewModel")).OrderByDescending(template => template.transform.position.y).ThenBy(template => template.transform.position.x).ToList();
			// Any count other than six returns and retries next frame. With six, index 0 is the
			// highest and leftmost template, and the entry at ItemIndex becomes Goal.
			if (templates.Count != 6)
			{
				return;
			}
			Goal.Value = templates[this.ItemIndex.Value].gameObject;
			this.Fsm.Event(this.FinishEvent);
			Finish();
		}
	}
}
