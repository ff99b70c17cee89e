/*
 * Each update looks for the first TutorialAnchor whose Type matches. When one is found, its
 * GameObject goes into Result and FinishEvent is raised instead of calling Finish.
 */
using HutongGames.PlayMaker;
using System;
using GalraLio.MyGym.Logic.Tutorial.Anchors;
using UnityEngine;
using System.Linq;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	public class FindObjectWithTutorialAnchorAndThrowEventStep : TutorialStep
	{
		public TutorialAnchorType Type;
		public FsmGameObject Result;
		public FsmEvent FinishEvent;

		public override void OnUpdate()
		{
			base.OnUpdate();
			var anchor = GameObject.FindObjectsOfType<TutorialAnchor>().FirstOrDefault(a => a.Type == this.Type);
			if (anchor != null)
			{
				this.Result.Value = anchor.gameObject;
				this.Fsm.Event(this.FinishEvent);
			}
		}
	}
}
