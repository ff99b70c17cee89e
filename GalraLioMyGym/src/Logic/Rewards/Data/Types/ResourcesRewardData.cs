/*
 * Data form of a resources reward. It stores the resource as an id string, which is null when the
 * reward had no resource, along with the spending info and force flag. The amount is kept by the
 * base class.
 */
using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Logic.Rewards.Data.Types
{
    public sealed class ResourcesRewardData : RewardData
    {
        public string TypeId { get; }
        public readonly SpendingInfo Info;
        public readonly bool Force;

        public ResourcesRewardData(string typeId, int amount, SpendingInfo info, bool force) : base(amount)
        {
            TypeId = typeId;
            Info = info;
            Force = force;
        }
    }
}
