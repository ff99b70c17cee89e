/*
 * A style reward whose granting only dispatches StyleUpdated with no arguments; its amount is kept
 * on the base Reward but not passed with the signal.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Rewards.Types
{
    public class StyleReward : Reward
    {
        public StyleReward(int amount) : base(amount) { }
        
        [Inject]
        public StyleUpdated StyleUpdated { get; set; }

        protected override void GiveInternal()
        {
            StyleUpdated.Dispatch();
        }

        public override RewardType Type => RewardType.Style;
    }
}
