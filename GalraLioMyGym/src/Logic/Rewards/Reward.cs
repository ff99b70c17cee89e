/*
 * Abstract reward granted through Give, which runs the subclass's GiveInternal and then requests a
 * save on the current frame. The injected SaveRequested must therefore be set before Give is
 * called. Amount can be set only by the constructor.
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

        [Inject]
        public SaveRequested SaveRequested { get; set; }
        
        [Inject]
        public IAnalytics Analytics { get; set; }

        public virtual string RewardPrefix => "+";

        public int Amount { get; private set; }

        protected Reward(int amount)
        {
            Amount = amount;
        }

        public void Give()
        {
            GiveInternal();

            // The save follows GiveInternal, so whatever the grant changed is included in the
            // save.
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        protected Reward()
        {
        }
    }
}
