/*
 * Polls Unity's "Cancel" input button every frame and dispatches CancelButtonPressed once per
 * press, because GetButtonDown is true only on the frame the press begins.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
    using strange.extensions.mediation.impl;

    public class KeyListener : View
    {
        [Inject]
        public CancelButtonPressed CancelButtonPressed { get; set; }
        
        [UsedImplicitly]
        public void Update()
        {
            if(Input.GetButtonDown("Cancel"))
                CancelButtonPressed.Dispatch();
        }
    }
}
