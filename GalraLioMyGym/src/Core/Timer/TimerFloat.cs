using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Core.Timer
{
    /// <summary>
    /// A countdown of a number of seconds, running on the game clock (GalraLio.Time.realtimeSinceStartup).
    /// It is saved as the seconds that were left, so a loaded timer resumes from there; the time the
    /// game was away is then applied by the owner with FastForward.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TimerFloat : IComparable<TimerFloat>, IComparable
    {
        [JsonProperty("total")]
        private float secondsTotal;

        // Moment of the game clock at which the countdown reaches zero.
        private float endsAt;

        public TimerFloat()
        {
        }

        public TimerFloat(float seconds)
        {
            secondsTotal = seconds;
            endsAt = Now + seconds;
        }

        private static float Now => GalraLio.Time.realtimeSinceStartup;

        [JsonProperty("left")]
        private float SavedSecondsToFinish
        {
            get => secondsToFinish;
            set => endsAt = Now + value;
        }

        /// <summary>Seconds left; exactly 0 once the timer has run out.</summary>
        public float secondsToFinish => Math.Max(0f, endsAt - Now);

        public float SecondsToFinish => secondsToFinish;

        public float SecondsTotal => secondsTotal;

        /// <summary>Seconds gone since the timer started, counting on past its end (fast-forwarded time included).</summary>
        public float SecondsPassed => secondsTotal - (endsAt - Now);

        public TimeSpan timeSpan => TimeSpan.FromSeconds(secondsToFinish);

        public TimeSpan TimeSpan => timeSpan;

        /// <summary>The game-clock moment at which the timer runs out.</summary>
        public float timeEnd => endsAt;

        public float TimeEnd => endsAt;

        /// <summary>The wall-clock (UTC) moment at which the timer runs out.</summary>
        public DateTime EndDateTime => DateTime.UtcNow + timeSpan;

        /// <summary>Part of the total time already gone, from 0 to 1.</summary>
        public float Ratio => secondsTotal > 0f ? 1f - Math.Min(1f, secondsToFinish / secondsTotal) : 1f;

        /// <summary>Moves the end closer by the given seconds (time spent away, skips).</summary>
        public void FastForward(float seconds)
        {
            endsAt -= seconds;
        }

        public void Complete()
        {
            endsAt = Math.Min(endsAt, Now);
        }

        /// <summary>Timers order by the moment they run out (the juice orders' queue takes the latest with Max).</summary>
        public int CompareTo(TimerFloat other) => other == null ? 1 : endsAt.CompareTo(other.endsAt);

        public int CompareTo(object other) => CompareTo(other as TimerFloat);
    }
}
