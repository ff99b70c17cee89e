/*
 * Feeds the attached TimerIcon a countdown to the start of the Christmas event configured in
 * XmasTimeline.
 */
using System;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.HUD;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    [RequireComponent(typeof(TimerIcon))]
    public class TreeLockedPopUp : strange.extensions.mediation.impl.View, ITimedProcess
    {
        [Inject]
        public XmasTimeline XmasTimeline { get; set; }
        
        [Inject]
        public IDateTime DateTime { get; set; }

        protected override void Start()
        {
            base.Start();
            GetComponent<TimerIcon>()?.SetData(this);
        }

        public DateTime EndTime => XmasTimeline.Config.StartOfChristmasEvent;
        public float TotalTime => 0;
        /// <summary>
        /// This gives the seconds from the injected clock's UtcNow to the event start, and becomes
        /// negative once the start has passed.
        /// </summary>
        public float TimeLeft => (float)(XmasTimeline.Config.StartOfChristmasEvent - DateTime.UtcNow).TotalSeconds;
    }
}
