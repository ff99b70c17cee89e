/*
 * Mirrors the fit-points signal onto the AnimatedCounter on the same GameObject. Awake caches the
 * counter and Start subscribes, so every later FitPointsUpdated value is written straight to the
 * counter.
 */
using strange.framework.api;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    public class FitPointsHudCounter : HudElement
    {
        private AnimatedCounter counter;

        [Inject]
        public FitPointsUpdated FitPointsUpdated { get; set; }

        protected override void Awake()
        {
            base.Awake();
            counter = GetComponent<AnimatedCounter>();
        }

        protected override void Start()
        {
            base.Start();
            FitPointsUpdated.AddListener(OnFitPointsUpdated);
        }

        private void OnFitPointsUpdated(int value)
        {
            // The signal value replaces the displayed value directly; any animation between old
            // and new values is left to AnimatedCounter.
            counter.value = value;
        }
    }
}
