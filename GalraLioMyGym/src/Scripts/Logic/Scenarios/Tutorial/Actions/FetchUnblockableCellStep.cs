/*
 * Polls each update for an UnblockableCell in the scene. As soon as one exists, it stores that
 * cell's GameObject in Result and finishes.
 */
using System;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	public class FetchUnblockableCellStep : TutorialStep
	{
		public FsmGameObject Result;

		public override void OnUpdate()
		{
			base.OnUpdate();
			GameObject cell = this.GetCell();
			if (cell != null)
			{
				this.Result.Value = cell.gameObject;
				this.Finish();
			}
		}

		private GameObject GetCell()
		{
			return UnityEngine.Object.FindObjectOfType<UnblockableCell>()?.gameObject;
		}
	}
}
