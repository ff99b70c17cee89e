/*
 * Pop-up that acts as its own timed process and hands itself to the required TimerIcon, which
 * counts down to the configured event start.
 */
using System;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.HUD;
using UnityEngine;

namespace GalraLio.MyGym.Addons.Xmas.UI.PopUps {
    [RequireComponent(typeof(TimerIcon))]
    public class TreeLockedPopUp : strange.extensions.mediation.impl.View, ITimedProcess {
        [Inject] public XmasTimeline XmasTimeline { get; set; }
        
        protected override void Start() {
            base.Start();
            GetComponent<TimerIcon>()?.SetData(this);
        }

        public DateTime EndTime => XmasTimeline.Config.StartOfChristmasEvent;
        public float TotalTime => 0;
        /// <summary>
        /// Seconds from the current UTC time to the event start; this goes negative once the start
        /// has passed.
        /// </summary>
        public float TimeLeft => (float) (XmasTimeline.Config.StartOfChristmasEvent - DateTime.UtcNow).TotalSeconds;
    }
}
