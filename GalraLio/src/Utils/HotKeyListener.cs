/*
 * Strange View whose Update is empty, so it reacts to no input.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.Utils
{
    public class HotKeyListener : View
    {
        [UsedImplicitly]
        public void Update()
        {
        }
    }
}
