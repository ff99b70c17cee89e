/*
 * Maps a reward to an icon-with-amount view model by matching its runtime subtype, so callers can
 * show rewards without knowing the concrete type.
 */
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Rewards
{
    public static class RewardExtensions
    {
        /// <summary>
        /// A null reward matches no type pattern and falls to the default branch, so it also yields
        /// null.
        /// </summary>
        public static IconWithAmountViewModel ToViewModel(this Reward reward)
        {
            // Only currency and resource rewards have a view model; any other type returns null.
            switch (reward)
            {
                case CurrencyReward currencyReward:
                    return new SingleCurrencyViewModel(CurrencyExt.Of(currencyReward.Amount, currencyReward.CurrencyType));
                
                case ResourcesReward resourcesReward:
                    // The resource comes first and the amount second, the reverse of the currency
                    // order above.
                    return new SingleResourceViewModel(new MyGym.Data.PlayerProfile.Resource(resourcesReward.Resource, resourcesReward.Amount));
                
                default:
                    return null;
            }
        }
    }
}
