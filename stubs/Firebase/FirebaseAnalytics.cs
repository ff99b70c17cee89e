// Stand-in for Firebase Analytics (Firebase.Analytics): every event, user property and setting is
// written to the console; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        public string Name { get; private set; }
        public object Value { get; private set; }

        public override string ToString()
        {
            return Name + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventLevelUp = "level_up";
        public const string EventPresentOffer = "present_offer";
        public const string EventSelectContent = "select_content";
        public const string EventSignUp = "sign_up";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventUnlockAchievement = "unlock_achievement";

        public const string ParameterAchievementId = "achievement_id";
        public const string ParameterContentType = "content_type";
        public const string ParameterCurrency = "currency";
        public const string ParameterItemCategory = "item_category";
        public const string ParameterItemId = "item_id";
        public const string ParameterLevel = "level";
        public const string ParameterSignUpMethod = "sign_up_method";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        /// <summary>
        /// Each overload only writes a line, and event and parameter names are not checked, while
        /// Firebase Analytics drops events whose names break its length and character rules.
        /// </summary>
        public static void LogEvent(string name) { Log("event " + name); }
        public static void LogEvent(string name, string parameterName, string parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, int parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, double parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Log("event " + name + " {" + string.Join(", ", (parameters ?? new Parameter[0]).Select(p => p.ToString())) + "}");
        }

        public static void SetUserId(string userId) { Log("user id " + userId); }
        public static void SetUserProperty(string name, string property) { Log("user property " + name + " = " + property); }
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) { Log("session timeout " + timeSpan); }

        static void Log(string message) { Console.WriteLine("[FirebaseAnalytics] " + message); }
    }
}
