/*
 * Forwards level-ups, achievements, rewarded-video views, tutorial completion and FitBucks
 * spending to Facebook app events. The constructor attaches handlers before InitAsync runs, and
 * each handler checks FB.IsInitialized, so events raised before the SDK is ready are dropped.
 * InitAsync either reuses an SDK that is already initialized or starts it and completes from the
 * init callback. Both paths copy the Facebook user id into a Firebase user property.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using GalraLio.MyGym.Data;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public sealed class FacebookAnalyticsPlatform : IAnalyticsPlatform
    {
        private IAnalyticsPlatformController controller;

        public FacebookAnalyticsPlatform(IAnalyticsPlatformController controller)
        {
            this.controller = controller;

            controller.onProgressionEvent += OnProgressionEvent;
            controller.onMultiParameterGameEvent += OnMultiParameterGameEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
            controller.onSpendMoneyEvent += OnSpendMoneyEvent;
        }

        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            // When the SDK is already initialized, only the Firebase user property is set;
            // ActivateApp is not called on this path.
            if (FB.IsInitialized)
            {
                Firebase.Analytics.FirebaseAnalytics.SetUserProperty("fb_user_id", AccessToken.CurrentAccessToken?.UserId);
                return Task.FromResult(true);
            }
            else
            {
                // The returned task completes only from within the FB.Init callback.
                var tcs = new TaskCompletionSource<bool>();

                FB.Init(() =>
                {
                    if (FB.IsInitialized)
                    {
                        FB.ActivateApp();
                        Firebase.Analytics.FirebaseAnalytics.SetUserProperty("fb_user_id",
                            AccessToken.CurrentAccessToken?.UserId);

                        tcs.SetResult(true);
                    }
                    else
                    {
                        Debug.LogWarning("FacebookAnalyticsPlatform: Failed to initialize Facebook.");
                        tcs.SetResult(false);
                    }
                });

                return tcs.Task;
            }
        }

        private void OnBusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId)
        {
            if (FB.IsInitialized)
            {
                var fbAmount = (float)amount;

                var param = new Dictionary<string, object>
                {
                    { info.ItemType, info.ItemId }
                };

                controller.LogEvent("Facebook LogPurchase", "fuchsia", $"currency: {currency}, amount: {fbAmount}, money info: {info}");

                FB.LogPurchase(fbAmount, currency, param);
            }
        }

        private static void OnProgressionEvent(int newLevel)
        {
            if (FB.IsInitialized)
            {
                // A null value to sum means the level travels only as the fb_level parameter.
                float? valueToSum = null;

                FB.LogAppEvent("fb_mobile_level_achieved", valueToSum, new Dictionary<string, object>
                {
                    { "fb_level", newLevel }
                });
            }
        }

        private static void OnMultiParameterGameEvent(string eventName, params GameEventParam[] parameters)
        {
            if (FB.IsInitialized)
            {
                switch (eventName)
                {
                    // Matches only when an "Achievement id" parameter is present, so
                    // fb_description takes its value from a real entry.
                    case "Achievement Completed" when parameters.Any(p => p.paramName == "Achievement id"):
                        FB.LogAppEvent("fb_mobile_achievement_unlocked", null, new Dictionary<string, object>
                        {
                            {"fb_description", parameters.FirstOrDefault(p => p.paramName == "Achievement id").value}
                        });
                        break;

                    case "Watch VideoAd":
                        GameEventParam foundAdPlace = parameters.FirstOrDefault(p => p.paramName == "Ad Source");
                        // A missing "Ad Source" is reported as "<empty>".
                        string placement = foundAdPlace.value?.ToString() ?? "<empty>";

                        GameEventParam foundDouble = parameters.FirstOrDefault(param => param.paramName.Equals("eCpm"));
                        // The eCpm value is unboxed as a double, so it must be passed as a double.
                        // Dividing the per-thousand price by 1000 gives the value of one view: an
                        // eCpm of 2.5 logs 0.0025 USD.
                        double dValue = (double)foundDouble.value / 1000d;

                        FB.LogAppEvent("Ad Watch", (float?)dValue, new Dictionary<string, object>()
                        {
                            { "placement", placement },
                            { "fb_currency", "USD" }
                        });

                        break;
                }
            }
        }

        private static void OnTutorialFinishEvent()
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent("fb_mobile_tutorial_completion");
            }
        }

        private static void OnSpendMoneyEvent(string currency, int amount, SpendingInfo info)
        {
            if (FB.IsInitialized)
            {
                // Only spending in the FitBucks currency is logged, with the amount as the value
                // to sum.
                if (currency == "FitBucks")
                {
                    FB.LogAppEvent("fb_mobile_spent_credits", amount);
                }
            }
        }
    }
}
