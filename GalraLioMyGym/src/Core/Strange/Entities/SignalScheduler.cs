/*
 * Dispatches signals by type at set times from a coroutine that starts after injection. Schedule
 * and SchedulePeriodicly add entries to a shared list, which the coroutine checks every half
 * second. Each due entry is dispatched through an instance fetched from the injection binder.
 * One-shot entries are dropped when they fire; periodic ones move one period past the moment they
 * were checked.
 */
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Entities
{
    public class SignalScheduler
    {
        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject("Global")]
        public virtual ICoroutineProvider Coroutiner { get; set; }

        private List<ScheduledSignal> schedule = new List<ScheduledSignal>();

        [PostConstruct]
        public void Init()
        {
            Coroutiner.StartCoroutine(SchedulerRoutine());
        }

        /// <summary>
        /// Times are compared with DateTime.UtcNow, so pass UTC; with unique set, earlier entries
        /// for the same signal type are replaced.
        /// </summary>
        public void Schedule<T>(DateTime time, bool unique = true) where T : Signal
        {
            if (unique)
            {
                schedule = schedule.Where(task => task.Signal != typeof(T)).ToList();
            }

            schedule.Add(new ScheduledSignal()
            {
                Time = time,
                Signal = typeof(T)
            });
        }

        public void SchedulePeriodicly<T>(TimeSpan period, bool unique = true) where T : Signal
        {
            if (unique)
            {
                schedule = schedule.Where(task => task.Signal != typeof(T)).ToList();
            }

            // The first dispatch comes one period after scheduling, not immediately.
            schedule.Add(new ScheduledSignal()
            {
                Time = DateTime.UtcNow + period,
                Signal = typeof(T),
                isPeriodical = true,
                period = period
            });
        }

        private IEnumerator SchedulerRoutine()
        {
            while (true)
            {
                var time = DateTime.UtcNow;

                // Walking backwards keeps the indexes of entries not yet visited valid when a
                // fired one-shot entry is removed.
                for (var i = schedule.Count - 1; i >= 0; i--)
                {
                    var task = schedule[i];

                    if (task.Time <= time)
                    {
                        if (!task.isPeriodical)
                        {
                            schedule.Remove(task);
                        }
                        else
                        {
                            // The next time is based on the check time, so lateness builds up:
                            // with a 10 s period due at t=10.0 s and seen at t=10.4 s, the next
                            // one is due at t=20.4 s.
                            task.Time = time + task.period;
                        }

                        ((Signal)Binder.GetInstance(task.Signal)).Dispatch();
                    }
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        private class ScheduledSignal
        {
            public DateTime Time;
            public Type Signal;

            public bool isPeriodical;
            public TimeSpan period;
        }
    }
}
