/*
 * Holds a command sequence for one frame. Retain keeps the command open, and the coroutine yields
 * null once before calling Release to let the next command run.
 */
using System.Collections;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class WaitFrameCommand : Command
    {
        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        public override void Execute() {
            Retain();
            Coroutiner.StartCoroutine(Coroutine());
        }


        IEnumerator Coroutine() {
            yield return null;
            Release();
        }
    }
}
