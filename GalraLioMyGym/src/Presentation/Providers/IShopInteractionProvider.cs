using System;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// Rewarded video ads as other presenters reach them through the shop presenter.
    /// </summary>
    public interface IShopInteractionProvider
    {
        bool IsRewardedVideoAvailable();
        bool IsRewardedVideoAvailable(string placement);
        bool IsRewardedVideoAvailableForTV();
        bool ShowRewardedAd(Action<bool, Cost> callback, string placement);
        bool ShowRewardedAd(Action<bool> callback, string placement);
        void ConfirmAdReward(Cost reward);
    }
}
