/*
 * Trigger that activates once a time limit passes: either a number of minutes counted from when it
 * was first subscribed, or a fixed deadline, or whichever of the two comes first. On subscribe it
 * records the start time, listens for TimerElapsed and schedules that signal for the expiry, and
 * Check compares the injected clock with the expiry.
 */
using Newtonsoft.Json;
using System;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Logic.Common.Triggers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TimeTrigger : Trigger<TimeTrigger>
    {
        public TimeTrigger()
        {
        }

        [Inject("Game")]
        public SignalScheduler SignalScheduler { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        [Inject]
        public TimerElapsed TimerElapsed { get; set; }

        [JsonProperty("minutes")]
        public int Minutes { get; private set; }

        [JsonProperty("date")]
        public DateTime Deadline { get; private set; }

        [JsonProperty("active_since")]
        public DateTime ActivationTime { get; private set; }

        public DateTime ExpirationTime
        {
            get
            {
                // Inside this class, DateTime.X names the injected IDateTime property, hence
                // System.DateTime here. An unset ActivationTime means an unbounded wait. With
                // activation T, Minutes 30 and a Deadline of T plus 20 minutes, the expiry is the
                // deadline.
                var time = ActivationTime == default (DateTime) ? System.DateTime.MaxValue : ActivationTime + TimeSpan.FromMinutes(Minutes);
                if (Deadline == default (DateTime))
                {
                    return time;
                }
                else if (Minutes == 0)
                {
                    return Deadline;
                }
                else
                {
                    return time > Deadline ? Deadline : time;
                }
            }
        }

        public override void Check()
        {
            if (DateTime.Now >= ExpirationTime)
            {
                Activate();
            }
        }

        protected override void Subscribe()
        {
            // ActivationTime must be set before ExpirationTime is read below, or the scheduled
            // time would be MaxValue or the deadline alone. An imported or deserialized value is
            // kept, so the countdown resumes.
            if (ActivationTime == default (DateTime))
            {
                ActivationTime = DateTime.Now;
            }
            TimerElapsed.AddListener(Check);
            var time = ExpirationTime.ToUniversalTime();
            SignalScheduler.Schedule<TimerElapsed>(time);
        }

        protected override void Unsubscribe() => TimerElapsed.RemoveListener(Check);

        protected override void ImportProgressFrom(TimeTrigger trigger) => ActivationTime = trigger.ActivationTime;
    }
}
