/*
 * Grants a stored resource as a reward: the constructor records the resource type, amount,
 * spending info and force flag, and GiveInternal passes all four to the injected player profile's
 * AddResource.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Rewards.Types
{
    public class ResourcesReward : Reward
    {
        /// <summary>
        /// PlayerProfile must be injected before GiveInternal runs, because GiveInternal calls it
        /// without a null check.
        /// </summary>
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

		public StorableType Resource { get; }
		
		public readonly SpendingInfo Info;
		public readonly bool Force;

		/// <summary>
		/// Info and force are passed unchanged to AddResource; how force behaves is decided there.
		/// </summary>
		public ResourcesReward(StorableType type, int amount, SpendingInfo info = null, bool force = false) : base(amount)
		{
			Resource = type;
			Info = info;
			Force = force;
		}

		protected override void GiveInternal()
		{
			PlayerProfile.AddResource(Resource, Amount, Info, Force);
		}

		public override RewardType Type
		{
			get { return RewardType.Resources; }
		}
    }
}
