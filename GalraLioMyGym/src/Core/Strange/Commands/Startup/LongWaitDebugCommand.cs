/*
 * Holds the command sequence for 15 seconds: Execute retains the command, and a coroutine on the
 * global provider releases it after the wait.
 */
using System.Collections;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class LongWaitDebugCommand : Command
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
            yield return new WaitForSeconds(15f);
            Release();
        }
    }
}
