/*
 * Each frame, dispatches the injected CancelButtonPressed signal when the "Cancel" virtual button
 * goes down, not while it is held.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace Galralio.MyGym.View.Actions
{
    public class KeyListener : strange.extensions.mediation.impl.View
    {
        [Inject] public CancelButtonPressed CancelButtonPressed { get; set; }

        [UsedImplicitly]
        public void Update()
        {
            if (Input.GetButtonDown("Cancel"))
            {
                CancelButtonPressed.Dispatch();
            }
        }
    }
}
