// Stand-in for the devtodev analytics SDK (DevToDev): every call is written to the console with its
// arguments; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevToDev
{
    public enum AccrualType { Earned, Purchased }

    /// <summary>Tutorial step numbers with a special meaning.</summary>
    public static class TutorialState
    {
        public const int Start = -1;
        public const int Finish = -2;
        public const int Skipped = 0;
    }

    public class CustomEventParams
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void AddParam(string key, double value) { values[key] = value; }
        public void AddParam(string key, int value) { values[key] = value; }
        public void AddParam(string key, long value) { values[key] = value; }
        public void AddParam(string key, string value) { values[key] = value; }

        public IReadOnlyDictionary<string, object> Values { get { return values; } }

        public override string ToString()
        {
            return string.Join(", ", values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Analytics
    {
        public const string SDKVersion = "stand-in";
        static string userId;

        public static bool IsInitialized { get; private set; }

        public static string UserId
        {
            get { return userId; }
            set { userId = value; Log("user id " + value); }
        }

        /// <summary>
        /// The app id and secret are ignored and no event ever leaves the process; calls are only
        /// written to the console, while the devtodev SDK sends them to its servers.
        /// </summary>
        public static void Initialize(string appId, string secret)
        {
            IsInitialized = true;
            Log("initialized");
        }

        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            Log($"real payment {transactionId}: {inAppPrice} {inAppCurrencyISOCode} for {inAppName}");
        }

        public static void LevelUp(int level) { Log("level up " + level); }

        public static void CustomEvent(string eventName) { Log("event " + eventName); }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            Log("event " + eventName + " {" + eventParams + "}");
        }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            Log($"in-app purchase {purchaseId} ({purchaseType}) x{purchaseAmount} for {purchasePrice} {purchaseCurrency}");
        }

        public static void CurrencyAccrual(int amount, string currencyName, AccrualType accrualType)
        {
            Log($"currency accrual {amount} {currencyName} ({accrualType})");
        }

        public static void Tutorial(int step) { Log("tutorial step " + step); }

        static void Log(string message) { Console.WriteLine("[DevToDev] " + message); }
    }
}
