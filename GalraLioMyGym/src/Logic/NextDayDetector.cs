/*
 * Detects changes of the local calendar date and dispatches NewDayStarted with the number of days
 * that passed. Init runs after injection, records today's date and registers Update to be polled
 * every frame. OnPostLoad does the same for the gap between the last save and now. All times come
 * from the injected IDateTime.
 */
using System;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Logic
{
    public class NextDayDetector
    {
        [Inject]
        public NewDayStarted NewDayStarted { get; set; }
        
        [Inject]
        public ICoroutineProvider CoroutineProvider { get; set; }

        [Inject] public IDateTime DateTime { get; set; }
        
        private DateTime Today => DateTime.Now.Date;

        private DateTime _yesterday;

        [PostConstruct]
        public void Init()
        {
            _yesterday = Today;
            CoroutineProvider.PerformOnUpdate(Update);
        }

        public void Update()
        {
            var today = Today;
            if (_yesterday != today)
            {
                // Both values are midnights, so the difference is a whole number of days. For
                // example, Monday to Wednesday gives 2.
                var daysPassed = (int)(today - _yesterday).TotalDays;
                if (daysPassed > 0)
                {
                    _yesterday = today;
                    NewDayStarted.Dispatch(daysPassed);
                }
                else
                {
                    // A clock set back makes the difference negative. _yesterday is then kept, so
                    // this warning repeats every frame until the date passes the stored one again.
                    Debug.LogWarningFormat("NextDayDetector: zero or negative days passed: {0}. This is wrong, ignored!", daysPassed);
                }
            }
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
            var lastSavedDateTime = DateTime.Now - timePassedSinceSave;
            // Compares calendar dates, not elapsed time. A save at 23:50 loaded 20 minutes later
            // counts as 1 day.
            var daysPassed = (int) (Today.Date - lastSavedDateTime.Date).TotalDays;

            Debug.LogFormat("NextDayDetector: days passed {0}.", daysPassed);
            if (daysPassed > 0)
            {
                NewDayStarted.Dispatch(daysPassed);
            }
        }

        public TimeSpan TimeToNextDay()
        {
            // Time left until midnight: at 18:00 this is 6 hours.
            return new TimeSpan(1, 0, 0, 0) - DateTime.Now.TimeOfDay;
        }
    }
}
