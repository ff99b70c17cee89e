using System;
using GalraLio.MyGym.Addons.Xmas.UI.Windows;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Addons.Xmas.Tree {
    /// <summary>
    /// Before the event starts, the tree shows a timer icon. A tap shows the locked window with the
    /// start time.
    /// </summary>
    public class WhenEventIsNotYetStartedHandler : TreeHandler {
        private readonly DateTime startTime;

        public WhenEventIsNotYetStartedHandler(DateTime startTime) {
            this.startTime = startTime;
        }


        public override void TapOnTree() {
            WindowRequestSignal.Dispatch(WindowTypes.ChristmasGiftLocked, new ChristmasGiftLockedWindowOptions {
                TimeLock = startTime
            });
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.WithTimer;
    }
}
