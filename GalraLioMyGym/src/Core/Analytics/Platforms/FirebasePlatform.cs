using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Firebase.Analytics;
using Firebase.InstanceId;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.Utils;
using UnityEngine;
using Debug = GalraLio.Debug;
using Parameter = Firebase.Analytics.Parameter;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public sealed class FirebasePlatform : IAnalyticsPlatform
    {
        private IAnalyticsPlatformController controller;

        [Inject]
        public Data.DataTables               DataTables            { get; set; }

        public FirebasePlatform(IAnalyticsPlatformController controller)
        {
            this.controller = controller;

            controller.onSetCustomerId   += OnSetCustomerId;
            controller.onProgressionEvent += OnProgressionEvent;
            
            /* Common events */
            controller.onGameEvent                 += OnGameEvent;
            controller.onDoubleParameterGameEvent  += OnDoubleParameterGameEvent;
            controller.onIntParameterGameEvent     += OnIntParameterGameEvent;
            controller.onLongParameterGameEvent    += OnLongParameterGameEvent;
            controller.onStringParameterGameEvent  += OnStringParameterGameEvent;
            controller.onMultiParameterGameEvent   += OnMultiParameterGameEvent;
            
            /* Special events */
            controller.onSpendMoneyEvent += OnSpendMoneyEvent;
            controller.onAddMoneyEvent += OnAddMoneyEvent;
            controller.onTutorialStartEvent += OnTutorialStartEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
        }

        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            var version = new ExtendedVersion(Application.version);
            Debug.Log($"Build numeric value is {version.ToNumeric()}");
            
            FirebaseAnalytics.SetUserProperty(
                "NumericVersion",
                version.ToNumeric().ToString()
            );
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);

            return Task.FromResult(true);
        }

        /// <summary>
        /// Checking and printing Instance Id and Token
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_ANDROID")]
        [System.Diagnostics.Conditional("UNITY_IOS")]
        private static void CheckInstanceId()
        {
            FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith( task => {
                if( !task.IsCanceled && !task.IsFaulted && task.IsCompleted )
                {
                    Debug.Log( $"Firebase Instance ID Token -> {task.Result}" );
                }
            } );
        }

        private void OnSetCustomerId(string id)
        {
            FirebaseAnalytics.SetUserId(id);
        }
        
        private void OnGameEvent(string eventName)
        {
            FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName));
        }

        private void OnDoubleParameterGameEvent(string eventName, string paramName, double value)
        {
            FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), value);
        }

        private void OnIntParameterGameEvent(string eventName, string paramName, int value)
        {
            FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), value);
        }

        private void OnLongParameterGameEvent(string eventName, string paramName, long value)
        {
            FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), value);
        }

        private void OnStringParameterGameEvent(string eventName, string paramName, string value)
        {
            FirebaseAnalytics.LogEvent(ConvertToStandardStringFormat(eventName), ConvertToStandardStringFormat(paramName), ConvertToStandardStringFormat(value));
        }

        private void OnMultiParameterGameEvent(string eventName, GameEventParam[] parameters)
        {
            var name = ConvertToStandardStringFormat(eventName);
            switch (eventName)
            {
                case "Watch VideoAd":
                    double eCpm = (double) parameters.FirstOrDefault(param => param.paramName.Equals("eCpm")).value;
                    double revenue = eCpm / 1000d;
                    var adParameters = new List<Parameter>
                    {
                        new Parameter("placement", GetParameterValue(parameters, "Ad Source"))
                    };
                    if (DataTables.TechnicalSettings.SendAdEcpmToFirebase)
                    {
                        adParameters.Add(new Parameter(FirebaseAnalytics.ParameterValue, revenue));
                        adParameters.Add(new Parameter(FirebaseAnalytics.ParameterCurrency, "USD"));
                    }
                    FirebaseAnalytics.LogEvent(name, adParameters.ToArray());
                    break;

                case "Achievement Completed":
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventUnlockAchievement,
                        new Parameter(FirebaseAnalytics.ParameterAchievementId, GetParameterValue(parameters, "Achievement id")));
                    break;

                case "Application Quit":
                    float time = (float) parameters.FirstOrDefault(p => p.paramName == "Time").value;
                    FirebaseAnalytics.SetSessionTimeoutDuration(TimeSpan.FromSeconds(time));
                    break;

                case "Equipment Select":
                    FirebaseAnalytics.LogEvent(
                        FirebaseAnalytics.EventSelectContent,
                        new Parameter(FirebaseAnalytics.ParameterItemId, 
                            GetParameterValue(parameters, "Equipment Name")), 
                        new Parameter(FirebaseAnalytics.ParameterContentType, "Equipment"));
                    break;

                case "Connect to Facebook":
                    FirebaseAnalytics.LogEvent(
                        FirebaseAnalytics.EventSignUp,
                        new Parameter(FirebaseAnalytics.ParameterSignUpMethod, "Facebook")
                        );
                    break;

                case "In-app Purchase":
                    if (Enum.TryParse(GetParameterValue(parameters, "Purchase source"), out OfferType offerType))
                    {
                        FirebaseAnalytics.LogEvent(
                            FirebaseAnalytics.EventPresentOffer,
                            new Parameter(FirebaseAnalytics.ParameterItemId, GetParameterValue(parameters, "Purchase Id")),
                            new Parameter(FirebaseAnalytics.ParameterItemCategory, offerType.ToString())
                            );
                    }
                    break;

                /* Leave it at the end */
                default:
                    FirebaseAnalytics.LogEvent(name, GetDefaultParameters(parameters).ToArray());
                    break;
            }
        }

        [CanBeNull]
        private string GetParameterValue(GameEventParam[] parameters, string paramName)
        {
            return parameters.FirstOrDefault(p => p.paramName == paramName).value?.ToString() ?? 
                #if UNITY_EDITOR
                "null";
                #else
                "<empty>";
                #endif
        }

        private void OnProgressionEvent(int level)
        {
            if (level == 30 || level == 20 || level == 10 || level == 5)
            {
                var name = $"Level_{level}_reach";
                FirebaseAnalytics.LogEvent(name);
            }
            
            FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventLevelUp,
                new Parameter(FirebaseAnalytics.ParameterLevel, level)
            );
        }

        private void OnSpendMoneyEvent(string currency, int amount, SpendingInfo info)
        {
            FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventSpendVirtualCurrency,
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currency),
                new Parameter(FirebaseAnalytics.ParameterValue, amount)
                );
        }

        private void OnAddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp)
        {
            FirebaseAnalytics.LogEvent(
                FirebaseAnalytics.EventEarnVirtualCurrency,
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, currency),
                new Parameter(FirebaseAnalytics.ParameterValue, amount)
                );
        }

        private void OnTutorialStartEvent()
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
        }

        private void OnTutorialFinishEvent()
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
        }

        private List<Parameter> GetDefaultParameters(GameEventParam[] parameters)
        {
            var list = new List<Parameter>();
            if (parameters == null) return list;

            foreach (var parameter in parameters)
            {
                string standardParamName = ConvertToStandardStringFormat(parameter.paramName);
                switch (parameter.value)
                {
                    case float _:
                    case double _:
                        list.Add(new Parameter(standardParamName, Convert.ToDouble(parameter.value)));
                        break;
                    
                    case int _:
                    case uint _:
                    case sbyte _:
                    case byte _:
                    case short _:
                    case ushort _:
                        list.Add(new Parameter(standardParamName, Convert.ToInt32(parameter.value)));
                        break;
                    
                    case long _:
                    case ulong _:
                        list.Add(new Parameter(standardParamName, Convert.ToInt64(parameter.value)));
                        break;
                    default:
                        list.Add(new Parameter(standardParamName, ConvertToStandardStringFormat(parameter.value?.ToString())));
                        break;
                }
            }

            return list;
        }

        private string ConvertToStandardStringFormat(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;

            // Replacing all non-alphanumeric chars to '_'
            var replacedNonAlphanumericToUnderscore = Regex.Replace(value, @"[\W]", "_");
            
            // Replacing multiple underscore '_' signs to 1 underscore
            var reducedNonAlphanumericChars = Regex.Replace(replacedNonAlphanumericToUnderscore, @"[_]{2,}", "_");

            // Conversion of the string to the lower case
            return reducedNonAlphanumericChars.ToLower();
        }
    }
}
