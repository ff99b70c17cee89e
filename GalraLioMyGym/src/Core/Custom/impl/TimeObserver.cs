/*
 * Measures real elapsed time while accounting for application pauses. Every time point taken is
 * appended to a shared timeline, and a persistent hidden MonoBehaviour forwards OnApplicationPause
 * to this observer. Each pause's length is stored on the point recorded when that pause began.
 * ElapsedTimePoint reports the wall time since a given point, plus the pause time collected from
 * that point onward. PostConstruct must run first, because until then the timeline is null and
 * points are not recorded.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Custom.api;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Core.Custom.impl
{
    public class TimeObserver : ITimeObserver
    {
        private List<ITimePoint> timeline;

        private TimePoint timePause;

        [PostConstruct]
        public void PostConstruct()
        {
            var provider = Object.FindObjectOfType<UnityPauseProvider>();

            if (provider == null)
            {
                // Adding the component here runs its Awake, so onPauseEvent exists before
                // listeners are attached below.
                var obj = new GameObject(ToString(), typeof(UnityPauseProvider));
                Object.DontDestroyOnLoad(obj);
                provider = obj.GetComponent<UnityPauseProvider>();
            }

            // Clearing the listeners first leaves only this observer's handler on a provider that
            // may already exist in the scene.
            provider.onPauseEvent.RemoveAllListeners();
            provider.onPauseEvent.AddListener(PauseHandler);

            // A repeated call keeps the existing timeline, so points recorded earlier can still be
            // found.
            if (timeline != null) return;

            timeline = new List<ITimePoint>();
        }

        private void PauseHandler(bool pause)
        {
            if (pause)
                timePause = (TimePoint) CurrentTimePoint();
            else if (timePause != null)
                timePause.TimePause = new TimePoint().TimeSince - timePause.TimeSince;
        }

        public ITimePoint CurrentTimePoint()
        {
            var timePoint = new TimePoint();
            timeline?.Add(timePoint);
            return timePoint;
        }

        public ITimePoint ElapsedTimePoint(ITimePoint timePoint)
        {
            var now = CurrentTimePoint();
            var elapsedTimePoint = new TimePoint();

            var count = timeline.Count;

            var found = false;
            for (var i = 0; i < count; i++)
            {
                var point = timeline[i];
                if (point.Equals(timePoint))
                {
                    found = true;
                    elapsedTimePoint.TimeSince = point.TimeSince;
                }

                // Once the given point is matched, its pause time and that of every later point
                // are summed. If it is never matched, nothing is summed and TimeSince ends up as
                // only the gap between two clock readings.
                if (found) elapsedTimePoint.TimePause += point.TimePause;
            }

            elapsedTimePoint.TimeSince = now.TimeSince - elapsedTimePoint.TimeSince;

            return elapsedTimePoint;
        }
    }

    internal class TimePoint : ITimePoint
    {
        public TimePoint()
        {
            TimeSince = Time.realtimeSinceStartup;
        }

        public float TimePause { get; internal set; }
        public float TimeSince { get; internal set; }
    }

    internal class PauseEvent : UnityEvent<bool>
    {
    }

    internal class UnityPauseProvider : MonoBehaviour
    {
        public UnityEvent<bool> onPauseEvent;

        private void Awake()
        {
            onPauseEvent = new PauseEvent();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            onPauseEvent.Invoke(pauseStatus);
        }
    }
}
