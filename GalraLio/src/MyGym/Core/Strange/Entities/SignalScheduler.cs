/*
 * Fires Strange signals at set UTC times or at a repeating period. After injection, Init starts a
 * coroutine on the global coroutine provider. Every half second, that coroutine scans the shared
 * schedule list. It drops due one-shot entries, moves due periodic entries forward, and dispatches
 * the signal instance the injection binder returns for each due type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using strange.extensions.injector.api;
using strange.extensions.signal.impl;

using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Entities
{
    public class SignalScheduler
    {
        /// <summary>
        /// Time is the next due instant. period is only used when isPeriodical is set.
        /// </summary>
        private class ScheduledSignal
        {
            public DateTime Time;
            public Type Signal;

            public bool isPeriodical;
            public TimeSpan period;
        }

        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject("Global")]
        public virtual ICoroutineProvider Coroutiner { get; set; }

        private List<ScheduledSignal> schedule = new List<ScheduledSignal>();

        /// <summary>
        /// The coroutine starts only here. Without this PostConstruct step, nothing scheduled ever
        /// fires.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            Coroutiner.StartCoroutine(SchedulerRoutine());

            Debug.Log($"Coroutiner: { Coroutiner.GetType() }");
        }

        /// <summary>
        /// The routine compares time with DateTime.UtcNow, so the value is treated as UTC. A time
        /// already past fires on the next scan.
        /// </summary>
        public void Schedule<T>(DateTime time, bool unique = true) where T : Signal
        {
            if (unique)
            {
                // Replaces the list with a filtered copy. Every pending entry of this signal type
                // is dropped, whether one-shot or periodic.
                schedule = schedule.Where(task => task.Signal != typeof(T)).ToList();
            }

            schedule.Add(new ScheduledSignal() { Signal = typeof(T), Time = time });
        }

        public void SchedulePeriodicly<T>(TimeSpan period, bool unique = true) where T : Signal
        {
            if (unique)
            {
                schedule = schedule.Where(task => task.Signal != typeof(T)).ToList();
            }

            // The first firing comes one period from now, not right away.
            schedule.Add(new ScheduledSignal() { Signal = typeof(T), Time = DateTime.UtcNow + period, isPeriodical = true, period = period });
        }

        private IEnumerator SchedulerRoutine()
        {
            while (true)
            {
                var currentTime = DateTime.UtcNow;

                // Walking backwards keeps the unvisited indexes valid when the current entry is
                // removed.
                for (var i = schedule.Count - 1; i >= 0; i--)
                {
                    var scheduledSignal = schedule[i];

                    if (scheduledSignal.Time <= currentTime)
                    {
                        if (!scheduledSignal.isPeriodical)
                        {
                            schedule.Remove(scheduledSignal);
                        }
                        else
                        {
                            // The next time is counted from the scan time, not the old due time,
                            // so missed periods are not made up. For example, with a 10 s period
                            // due at 12:00:00 and scanned at 12:00:00.4, the next firing is
                            // 12:00:10.4.
                            scheduledSignal.Time = currentTime + scheduledSignal.period;
                        }

                        ((Signal)Binder.GetInstance(scheduledSignal.Signal)).Dispatch();
                    }
                }

                // Half-second polling means a signal can fire up to about half a second after its
                // due time.
                yield return new WaitForSeconds(.5f);
            }
        }
    }
}
