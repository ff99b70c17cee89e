/*
 * Each update takes the FriendView with the smallest world x, which is the leftmost one. Once one
 * is found, its GameObject goes into Result and FinishEvent is raised.
 */
using GalraLio.MyGym.View.UI.Windows.Friends;
using HutongGames.PlayMaker;
using UnityEngine;
using System.Linq;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	public class FetchLinaRectStep : TutorialStep
	{
		public FsmGameObject Result;
		public FsmEvent FinishEvent;

		public override void OnUpdate()
		{
			base.OnUpdate();
			RectTransform linaRect = GetLinaRect();
			if (linaRect != null)
			{
				this.Result.Value = linaRect.gameObject;
				this.Fsm.Event(this.FinishEvent);
			}
		}

		private RectTransform GetLinaRect()
		{
			// When no FriendView exists, FindObjectsOfType returns an empty array, FirstOrDefault
			// yields null, and the step tries again next frame.
			return UnityEngine.Object.FindObjectsOfType<FriendView>()?.OrderBy(v => v.transform.position.x).FirstOrDefault()?.GetComponent<RectTransform>();
		}
	}
}
