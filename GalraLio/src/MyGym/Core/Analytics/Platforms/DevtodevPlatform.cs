/*
 * Forwards analytics controller events to the devtodev SDK. The constructor initializes the SDK
 * and subscribes thirteen handlers, covering payments, level-ups, custom events with zero, one or
 * many parameters, currency spending and accrual, and tutorial progress. InitAsync reports whether
 * that initialization ran. Multi-parameter values are mapped onto the SDK's double, int, long or
 * string parameters by runtime type, and money flows are labelled by adding _Sink or _Source to
 * the currency name.
 */
using System;
using System.Threading.Tasks;
using DevToDev;
using UnityEngine;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    using Analytics = DevToDev.Analytics;

    public sealed class DevtodevPlatform : IAnalyticsPlatform
    {
        /// <summary>
        /// Set once Initialize has called the SDK. It blocks a second initialization and is the
        /// value InitAsync returns.
        /// </summary>
        bool initialized = false;

        public DevtodevPlatform(IAnalyticsPlatformController controller)
        {
            Initialize();

            controller.onBusinessEvent += OnBusinessEvent;
            controller.onProgressionEvent += OnProgressionEvent;
            controller.onGameEvent += OnGameEvent;
            controller.onDoubleParameterGameEvent += OnDoubleParameterGameEvent;
            controller.onIntParameterGameEvent += OnIntParameterGameEvent;
            controller.onLongParameterGameEvent += OnLongParameterGameEvent;
            controller.onStringParameterGameEvent += OnStringParameterGameEvent;
            controller.onMultiParameterGameEvent += OnMultiParameterGameEvent;
            controller.onSpendMoneyEvent += OnSpendMoneyEvent;
            controller.onAddMoneyEvent += OnAddMoneyEvent;
            controller.onTutorialStepEvent += OnTutorialStepEvent;
            controller.onTutorialStartEvent += OnTutorialStartEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
        }

        /// <summary>
        /// The SDK starts in the constructor; the platform counts as ready once it has.
        /// </summary>
        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            return Task.FromResult(initialized);
        }

        void OnSetCustomerId(string id)
        {
            Analytics.UserId = id;
        }

        void OnBusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp,
                             string transactionId)
        {
            // The decimal amount is narrowed to float for the SDK, and only the item id of the
            // spending info is sent.
            Analytics.RealPayment(transactionId, (float)amount, info.ItemId, currency);
        }

        void OnProgressionEvent(int level)
        {
            Analytics.LevelUp(level);
        }

        void OnGameEvent(string eventName)
        {
            Analytics.CustomEvent(eventName);
        }

        void OnDoubleParameterGameEvent(string eventName, string paramName, double value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        void OnIntParameterGameEvent(string eventName, string paramName, int value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        void OnLongParameterGameEvent(string eventName, string paramName, long value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        void OnStringParameterGameEvent(string eventName, string paramName, string value)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam(paramName, value);
            Analytics.CustomEvent(eventName, eventParams);
        }

        void OnMultiParameterGameEvent(string eventName, params GameEventParam[] parameters)
        {
            var eventParams = new CustomEventParams();

            // Each parameter's type is checked in order. Floating types become double, integer
            // types up to 32 bits (uint included) become int, and 64-bit types become long.
            // Anything else is sent as its ToString text, e.g. a short 5 is sent as int 5 and a
            // bool true as the string "True".
            foreach (var param in parameters)
            {
                if (param.value is float || param.value is double)
                {
                    eventParams.AddParam(param.paramName, Convert.ToDouble(param.value));
                }
                else if (param.value is int || param.value is uint || param.value is sbyte || param.value is byte || param.value is short || param.value is ushort)
                {
                    eventParams.AddParam(param.paramName, Convert.ToInt32(param.value));
                }
                else if (param.value is long || param.value is ulong)
                {
                    eventParams.AddParam(param.paramName, Convert.ToInt64(param.value));
                }
                else
                {
                    eventParams.AddParam(param.paramName, param.value.ToString());
                }
            }

            Analytics.CustomEvent(eventName, eventParams);
        }

        void OnSpendMoneyEvent(string currency, int amount, SpendingInfo info)
        {
            // A spend is logged as an in-app purchase of one item, with the currency name plus
            // _Sink as the purchase currency, e.g. Gems becomes Gems_Sink.
            Analytics.InAppPurchase(info.ItemType, info.ItemId, 1, amount, currency + "_Sink");
        }

        void OnAddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp)
        {
            // A gain is recorded twice. It is logged as a currency accrual, Purchased when isInApp
            // is true and Earned otherwise, and as a one-item in-app purchase under the currency
            // name plus _Source.
            var source = currency + "_Source";

            Analytics.CurrencyAccrual(amount, source, isInApp == false ? AccrualType.Earned : AccrualType.Purchased);
            Analytics.InAppPurchase(info.ItemType, info.ItemId, 1, amount, source);
        }

        void OnTutorialStepEvent(int step)
        {
            // The step number is sent as the tutorial step.
            Analytics.Tutorial(step);
        }

        void OnTutorialStartEvent()
        {
            Analytics.Tutorial(TutorialState.Start);
        }

        void OnTutorialFinishEvent()
        {
            Analytics.Tutorial(TutorialState.Finish);
        }

        void Initialize()
        {
            // Makes repeated calls do nothing, so each instance initializes the SDK at most once.
            if (initialized)
            {
                return;
            }

            Debug.LogFormat($"Initializing DevToDev {Analytics.SDKVersion} ...");

            Analytics.Initialize("YOUR_DEVTODEV_APP_ID", "YOUR_DEVTODEV_SECRET_KEY");
            // The flag is set only after Analytics.Initialize returns, so if that call throws, the
            // flag stays false.
            initialized = true;

            Debug.Log("DevToDev initialized.");
        }
    }
}
