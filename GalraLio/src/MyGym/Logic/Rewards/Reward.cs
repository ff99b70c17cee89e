/*
 * Base for rewards: Give runs the subtype's GiveInternal and then dispatches a save request for
 * this frame. The injected SaveRequested and Analytics properties must be set before Give, which
 * Rewarder does by injecting first.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;

namespace GalraLio.MyGym.Logic.Rewards
{
    public abstract class Reward
    {
        public abstract RewardType Type { get; }

        protected abstract void GiveInternal();

        protected Reward(int amount)
        {
            Amount = amount;
        }

        [Inject]
        public SaveRequested SaveRequested { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        public int Amount { get; private set; }

        public void Give()
        {
            GiveInternal();
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
    }
}
