/*
 * Handler for the time before the event starts: it shows the timer icon, and a tap opens the
 * locked-gifts window with the start time it was built with.
 */
using System;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class WhenEventIsNotYetStartedHandler : TreeHandler {
        /// <summary>
        /// Because handlers compare by type, a changed start time does not replace an instance the
        /// tree has already adopted.
        /// </summary>
        private readonly DateTime startTime;

        public WhenEventIsNotYetStartedHandler(DateTime startTime) {
            this.startTime = startTime;
        }


        public override void TapOnTree() {
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsLocked(), new ChristmasGiftLockedWindowOptions {
                TimeLock = startTime
            });
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.WithTimer;
    }
}
