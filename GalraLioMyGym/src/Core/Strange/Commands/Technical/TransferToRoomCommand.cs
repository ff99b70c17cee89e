/*
 * Moves play to a room named by the subclass and holds the command until that room is active.
 * Execute retains the command and starts a coroutine that requests the transition through the
 * scene presenter's club interaction provider, waits while the active room name differs, then
 * releases.
 */
using System;
using strange.extensions.command.impl;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.Presentation.Base;
using Object = UnityEngine.Object;
using GalraLio.MyGym.View.CameraHelpers;
using System.Collections;
using GalraLio.MyGym.Presentation.Providers;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
	public abstract class TransferToRoomCommand : Command
	{
		private IClubInteractionProvider clubInteractionProvider;
		[Inject] public ICoroutineProvider Coroutiner { get; set; }
		protected abstract string RoomName { get; }

		public override void Execute()
		{
			Retain();

			Coroutiner.StartCoroutine(ExecuteActionInRoom(RoomName));
		}

		IEnumerator ExecuteActionInRoom(string room)
		{
			clubInteractionProvider = Object.FindObjectOfType<BasePresenter>().clubInteractionProvider;
			clubInteractionProvider.TransitionToRoomRequest(room);

			// Skips the wait when the switch was immediate. WaitUntil checks once per frame and
			// has no timeout, so the command stays retained until the names match.
			if (clubInteractionProvider.activeRoomName != room)
			{
				yield return new WaitUntil(() => clubInteractionProvider.activeRoomName == room);
			}

			Release();

		}
	}
}
