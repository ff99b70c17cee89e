/*
 * Bindable sign model for the unlocked wheel zone, built around a cooldown timer that may be null.
 * Without a timer it reports ready, zero progress and empty text. Otherwise it exposes the timer's
 * ratio and remaining time.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.View.UI.GlobalView;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.WheelOfFortune.Zones
{
    [Binding]
    public sealed class WheelOfFortuneZone : ZoneSignTemplate
    {
        private readonly TimerFloat _timer;

        [Binding]
        public bool IsReady => _timer == null || _timer.SecondsToFinish <= float.Epsilon;

        [Binding]
        public float TimeProcess => _timer?.Ratio ?? 0;

        [Binding]
        public string Text => _timer != null ? PrintHelper.GetTimeString(_timer.SecondsToFinish) : string.Empty;

        public WheelOfFortuneZone(TimerFloat timer)
        {
            _timer = timer;
        }
    }
}
