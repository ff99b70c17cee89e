/*
 * SignalScheduler whose coroutine provider property carries an unnamed Inject instead of the base
 * class's Global-named one.
 */
using strange.extensions.injector.api;
using strange.extensions.signal.impl;

using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Entities
{
    public class GameSignalsScheduler : SignalScheduler
    {
        [Inject]
        public override ICoroutineProvider Coroutiner { get; set; }
    }
}
