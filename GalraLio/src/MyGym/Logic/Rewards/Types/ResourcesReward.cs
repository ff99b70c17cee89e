/*
 * Grants a profile resource of the given type and amount. Giving passes the resource, amount,
 * optional MoneyInfo and force flag straight to the profile's AddResource.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Rewards.Types
{
    public class ResourcesReward : Reward
    {
        private readonly MoneyInfo info;
        private readonly bool force;

        public ResourcesReward(ResourceType type, int amount, MoneyInfo info = null, bool force = false) : base(amount)
        {
            Resource = type;
            this.info = info;
            this.force = force;
        }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        
        /// <summary>
        /// Resource is settable after construction, so the type granted is whatever it holds when
        /// Give runs.
        /// </summary>
        public ResourceType Resource { get; set; }

        protected override void GiveInternal()
        {
            PlayerProfile.AddResource(Resource, Amount, info, force);
        }

        public override RewardType Type => RewardType.Resources;
    }
}
