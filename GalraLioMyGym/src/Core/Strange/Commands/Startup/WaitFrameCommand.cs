/*
 * Delays the command sequence by one frame: Execute retains the command, and the coroutine
 * releases it after yielding null once, which Unity resumes on the next frame.
 */
using System.Collections;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class WaitFrameCommand : Command
    {
        [Inject("Global")]
        public ICoroutineProvider Coroutiner { get; set; }

        public override void Execute()
        {
            Retain();
            Coroutiner.StartCoroutine(Coroutine());
        }

        IEnumerator Coroutine()
        {
            yield return null;
            Release();
        }
    }
}
