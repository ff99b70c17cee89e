/*
 * Activates a trigger once a time limit passes, where the limit is a duration counted from first
 * subscription, a fixed deadline, or the earlier of both. Subscribing stamps the start time if
 * unset, listens for TimerElapsed and schedules that signal for the expiration moment, so Check
 * runs when the timer fires.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.Triggers {
    [JsonObject(MemberSerialization.OptIn)]
    public class TimeTrigger : Trigger<TimeTrigger> {
        [Inject("Game")]
        public SignalScheduler SignalScheduler { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        [Inject]
        public TimerElapsed TimerElapsed { get; set; }

        [JsonProperty("minutes")]
        public int Minutes { get; private set;}

        [JsonProperty("date")]
        public System.DateTime Deadline { get; private set; }

        [JsonProperty("active_since")]
        public System.DateTime ActivationTime { get; private set; }

        /// <summary>
        /// Unset values count as absent: with neither a start time nor a deadline the result is
        /// DateTime.MaxValue. Example: start 10:00, Minutes 30, deadline 10:20 gives 10:20.
        /// </summary>
        public System.DateTime ExpirationTime {
            get {
                System.DateTime minutesTime = ActivationTime == default(System.DateTime)
                    ? System.DateTime.MaxValue
                    : ActivationTime + TimeSpan.FromMinutes(Minutes);

                if (Deadline == default(System.DateTime))
                    return minutesTime;

                // Minutes 0 means only the deadline applies.
                if (Minutes == 0)
                    return Deadline;

                return minutesTime > Deadline ? Deadline : minutesTime;
            }
        }

        public override void Check() {
            if (DateTime.UtcNow >= ExpirationTime) {
                Activate();
            }
        }

        protected override void Subscribe() {
            if (ActivationTime == default(System.DateTime)) {
                ActivationTime = DateTime.UtcNow;
            }

            TimerElapsed.AddListener(Check);
            System.DateTime expirationTime = ExpirationTime;
            System.DateTime expirationTimeUtc = expirationTime.ToUniversalTime();
            SignalScheduler.Schedule<TimerElapsed>(expirationTimeUtc);
        }

        protected override void Unsubscribe() {
            TimerElapsed?.RemoveListener(Check);
        }

        /// <summary>
        /// Copies only the start time, so the countdown continues from the other trigger's start
        /// rather than restarting.
        /// </summary>
        protected override void ImportProgressFrom(TimeTrigger trigger) {
            ActivationTime = trigger.ActivationTime;
        }
    }
}
