/*
 * HUD counter that mirrors the player's fit-points total into an AnimatedCounter on the same
 * GameObject. It updates on each FitPointsUpdated signal and re-reads the profile whenever the
 * element is shown.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    public class FitPointsHudCounter : HudElement
    {
        private AnimatedCounter counter;

        [Inject]
        public FitPointsUpdated FitPointsUpdated { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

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

        protected override void OnElementShown(bool value)
        {
            if (value)
            {
                // Pulling the profile total on show makes the counter current without waiting for
                // the next signal.
                OnFitPointsUpdated(PlayerProfile.GetFitPointsCount());
            }
        }

        private void OnFitPointsUpdated(int value)
        {
            counter.value = value;
        }
    }
}
