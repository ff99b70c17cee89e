/*
 * Moves the player to a named room and holds the command sequence until that room is active.
 * Execute retains the command and starts a coroutine. The coroutine asks the scene presenter's
 * club interaction provider for the transition and, if the active room name differs from the
 * target, waits until it matches before releasing. Subclasses supply only the room name, "Club" or
 * "SportClub".
 */
using System.Collections;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public abstract class TransferToRoomCommand : Command
    {
        /// <summary>
        /// Kept in a field so the WaitUntil lambda reads the same provider the coroutine found.
        /// </summary>
        private IClubInteractionProvider clubInteractionProvider;
        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        public override void Execute() {
            Retain();
            Coroutiner.StartCoroutine(ExecuteActionInRoom(RoomName));
        }

        protected abstract string RoomName { get; }

        IEnumerator ExecuteActionInRoom(string room) {
            clubInteractionProvider = UnityEngine.Object.FindObjectOfType<BasePresenter>().clubInteractionProvider;
            clubInteractionProvider.TransitionToRoomRequest(room);

            if (clubInteractionProvider.activeRoomName != room)
                yield return new WaitUntil(() => clubInteractionProvider.activeRoomName == room);

            Release();
        }
    }

    public class TransferToClubCommand : TransferToRoomCommand
    {
        protected override string RoomName
        {
            get { return "Club"; }
        }
    }

    public class TransferToSportClubCommand : TransferToRoomCommand
    {
        protected override string RoomName
        {
            get { return "SportClub"; }
        }
    }
}
